/*
 * Defines a basketball contract on top of the shared base contract. It cannot be retained, its
 * buyout repeats its own length and salary, and it scores the deal against the soft salary cap.
 * The score reads league state from SportLeague.Instance, so the game config and soft cap must be
 * set before GetContractValue runs.
 */
using System;
using LegacyCore.Model;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Contract : LegacyContract
    {
        public Contract(int teamId, int salary, int length) : base(teamId, salary, length)
        {
        }

        public Contract(int teamId, int[] salary, int length) : base(teamId, salary, length)
        {
        }

        /// <summary>
        /// Always false, matching Retain below, which returns null.
        /// </summary>
        public override bool CanBeRetain()
        {
            return false;
        }

        public override int GetBuyoutLength()
        {
            return Length;
        }

        /// <summary>
        /// The age argument is ignored; the buyout salary is the full Salary.
        /// </summary>
        public override int GetBuyoutSalary(int age)
        {
            return Salary;
        }

        /// <summary>
        /// Starts from a neutral score of 2 and picks the first matching rating band, then the
        /// first matching salary share of the soft cap within it. Within each band, smaller shares
        /// score higher and larger shares score lower.
        /// </summary>
        public override int GetContractValue(Athlete athlete)
        {
            // With no config, or with the salary cap turned off, every contract scores 2.
            if (SportLeague.Instance.GameConfig == null || !SportLeague.Instance.GameConfig.SalaryCap)
            {
                return 2;
            }
            var value = 2;
            var age = athlete.Age;
            var over = athlete.Overall;
            var softSalaryCap = SportLeague.Instance.SoftSalaryCap;

            // Example: with a soft cap of 100,000,000 and an overall of 90, a salary of 30,000,000
            // reaches 24% and scores 1. A salary of 20,000,000 falls between 15% and 24%, matches
            // no branch and stays 2.
            if (over >= 88 && over <= 91)
            {
                if (Salary >= 0.24 * softSalaryCap)
                {
                    value = 1;
                } else if (Salary >= 0.095 * softSalaryCap && Salary < 0.15 * softSalaryCap)
                {
                    value = 3;

                } else if (Salary < 0.095 * softSalaryCap && Salary > 0)
                {
                    // The Salary > 0 check leaves a zero salary at 2.
                    value = 4;
                    
                }
            } else if (over < 88 && over >= 86)
            {
                if (Salary >= 0.19 * softSalaryCap)
                {
                    value = 1;
                } else if (Salary >= 0.075 * softSalaryCap && Salary < 0.095 * softSalaryCap)
                {
                    value = 3;

                } else if (Salary < 0.075 * softSalaryCap && Salary > 0)
                {
                    value = 4;
                    
                }
            } else if (over < 86 && over >= 84 && age >= 23)
            {
                if (Salary >= 0.19 * softSalaryCap)
                {
                    value = 0;
                } else if (Salary >= 0.13 * softSalaryCap && Salary < 0.19 * softSalaryCap)
                {
                    value = 1;

                } else if (Salary >= 0.03 * softSalaryCap && Salary < 0.045 * softSalaryCap)
                {
                    value = 3;
                    
                } else if (Salary < 0.03 * softSalaryCap && Salary > 0)
                {
                    value = 4;
                }
            } else if (over == 83 && age >= 23)
            {
                if (Salary >= 0.17 * softSalaryCap)
                {
                    value = 0;
                } else if (Salary >= 0.12 * softSalaryCap && Salary < 0.17 * softSalaryCap)
                {
                    value = 1;
                } else if (Salary >= 0.02 * softSalaryCap && Salary < 0.03 * softSalaryCap)
                {
                    value = 3;
                    
                } else if (Salary < 0.02 * softSalaryCap && Salary > 0)
                {
                    value = 4;
                }
            } else if (over >= 81 && over <= 82 && age >= 23)
            {
                if (Salary >= 0.15 * softSalaryCap)
                {
                    // Only the two lowest bands can return -1.
                    value = -1;
                } else if (Salary >= 0.11 * softSalaryCap && Salary < 0.15 * softSalaryCap)
                {
                    value = 0;
                } else if (Salary >= 0.085 * softSalaryCap && Salary < 0.11 * softSalaryCap)
                {
                    value = 1;
                }
            } else if (over <= 80 && age >= 23)
            {
                if (Salary >= 0.13 * softSalaryCap)
                {
                    value = -1;
                } else if (Salary >= 0.085 * softSalaryCap && Salary < 0.13 * softSalaryCap)
                {
                    value = 0;
                } else if (Salary >= 0.06 * softSalaryCap && Salary < 0.085 * softSalaryCap)
                {
                    value = 1;
                }
            }
            
            return value;
        }

        /// <summary>
        /// Retention is unsupported, so callers receive null instead of a new contract.
        /// </summary>
        public override LegacyCore.Model.LegacyContract Retain(float percent)
        {
            return null;
        }
    }
}
