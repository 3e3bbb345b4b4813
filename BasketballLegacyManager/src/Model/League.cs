/*
 * Defines the basketball league. The constructor fixes salary, roster and contract limits, then
 * SetInstance registers basketball factories and AI with the shared SportLeague. Coaching runs in
 * phases: GenerateTeamCoaches fills empty staff slots and ends by topping up the unemployed pool
 * through GenerateLeagueCoaches. Later, CoachSigning and MidSeasonCoachFiring renew, replace or
 * promote staff, all drawing on the shared CoachList through FindBestCoachAvailable. GetStanding
 * supplies the orderings used by the lottery helpers and by mid-season firing. Other overrides
 * generate players, rookies and international teams, load challenges, filter players and move the
 * season start to June.
 */
namespace BasketballLegacyManager.Model
{
    using BasketballLegacyManager.Utils;
    using LegacyCore.Interface;
    using LegacyCore.Model;
    using LegacyCore.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Basketball rules layered over LegacySportLeague; the attribute lets a league instance be
    /// serialized with its state.
    /// </summary>
    [Serializable]
    public class League : LegacySportLeague
    {
        /// <summary>
        /// Sets every league constant first, then registers the instance, then sets the base year;
        /// all coach and player generation below reads these limits.
        /// </summary>
        public League(IFileLoader fileLoader)
        {
            // Nine is taken as the first month of each league year.
            YearStartingMonth = 9;
            SetDefaultSalaryCap(109140000, 230000000, 0.42f); //https://www.cbssports.com/nba/news/nba-salary-cap-set-for-2019-20-115-million-dollars-now-12-max-salary-contracts-for-rookies/, https://www.spotrac.com/nba/cba/
            MinSalary = 898310;
            MaxOnLineup = 13;
            MAX_ON_ROSTER = 15;
            MaxContract = 17;
            MinContract = 10;
            GamePerSeason = 82;
            MAX_CONTRACT_YEAR = 4;
            MAX_COACH_YEAR = 6;
            MAX_CONTRACT_YEAR_OWN_PLAYER = 5;
            RFA_MATCH_DAYS = 2;
            MIN_JERSEY_NUMBER = 0;
            APP_NAME = "BBLM21";
            ROSTER_FILE_NAME = "blr";
            SAVE_FILE_NAME = "hlm";
            // Hands this league and the file loader to SetInstance, which wires the
            // basketball-specific helpers.
            SetInstance(this, fileLoader);
            this.SetBaseYear(2020);
        }

        /// <summary>
        /// Passes the basketball factories, verification, contract AI, trade AI, team factory and
        /// rookie factory to SportLeague.Init along with the league and loader; the league argument
        /// is forwarded rather than this.
        /// </summary>
        public override void SetInstance(LegacySportLeague league, IFileLoader fileLoader)
        {
            SportLeague.Init(league, new BasketballFactory(), fileLoader, new BasketballVerification(), new ContractAI(), new TradeAI(), new BasketballTeamFactory(), new RookieFactory());
        }

        /// <summary>
        /// Renews or replaces coaches slot by slot for every team, skipping the user's team unless
        /// AutoSignCoaches is on.
        /// </summary>
        public override void CoachSigning()
        {
            foreach (Team team in this.TeamList.Where(x => GameConfig.AutoSignCoaches || x.Id != UserTeam.Id))
            {
                CoachingRole[] roles;
                Coach[] coaches;
                // Roles and coaches are parallel arrays: index i pairs a slot's required role with
                // the coach now in it, so both must keep the same order and length.
                if (!GameConfig.MinorLeague)
                {
                    roles = new CoachingRole[] { CoachingRole.MajorHeadCoach, CoachingRole.MajorAssistantCoach, CoachingRole.MajorAssistantCoach };
                    coaches = new Coach[] { team.HeadCoach, team.AssociateCoach, team.AssistantCoach };
                }
                else
                {
                    roles = new CoachingRole[] { CoachingRole.MajorHeadCoach, CoachingRole.MajorAssistantCoach, CoachingRole.MajorAssistantCoach, CoachingRole.MinorHeadCoach };
                    // With minor leagues on, a fourth slot covers the affiliate's head coach; the
                    // affiliate is cast to Team, so it must be one.
                    coaches = new Coach[] { team.HeadCoach, team.AssociateCoach, team.AssistantCoach, ((Team)team.GetAffiliate()).HeadCoach };
                }

                for (int i = 0; i < roles.Length; i++)
                {
                    CoachingRole role = roles[i];
                    Coach coach = coaches[i];

                    // An empty slot goes straight to a fresh search; a filled slot is only
                    // reconsidered when its coach's contract is missing or has zero length.
                    bool calculate = coach == null;
                    bool noContract = false;
                    if (!calculate)
                    {
                        noContract = coach.Contract == null || coach.Contract.Length == 0;
                    }

                    // Cap space is read once per slot, before any hiring in this slot; a hire in
                    // an earlier slot of the same team has already reduced it.
                    int salary = team.GetCoachCapSpace();
                    if (noContract)
                    {
                        // A coach whose own role is major head coach, sitting in the minor head
                        // coach slot, is released instead of re-signed and the slot is filled by
                        // search.
                        if (role == CoachingRole.MinorHeadCoach && coach.Role == CoachingRole.MajorHeadCoach)
                        {
                            calculate = true;
                            coach.LeaveTeam();
                        }
                        else
                        {
                            int askingSalary = coach.GetAskingSalary();
                            if (askingSalary > salary)
                            {
                                // Accepts a 10% discount only when it fits. With 950,000 of space
                                // and an asking salary of 1,000,000, 900,000 is under the space,
                                // so the offer drops to 900,000. With 850,000 of space the coach
                                // leaves and the slot is searched. An asking salary equal to the
                                // space passes unchanged.
                                if (coach.GetAskingSalary() > salary && coach.GetAskingSalary() * 0.9f < salary)
                                {
                                    askingSalary = Convert.ToInt32(askingSalary * 0.9f);
                                }
                                else
                                {
                                    calculate = true;
                                    coach.LeaveTeam();
                                }
                            }

                            if (!calculate)
                            {
                                // A refused offer releases the coach and tries promotion from
                                // inside before falling back to search.
                                if (coach.Offer(askingSalary, coach.GetAskingLenght(), (int)role, team.Status, team.PlayStyle))
                                {
                                    coach.Hire(askingSalary, coach.GetAskingLenght(), (int)role, team);
                                }
                                else
                                {
                                    coach.LeaveTeam();
                                    Coach targetPromoteCoach = null;
                                    if (GameConfig.MinorLeague)
                                    {
                                        targetPromoteCoach = ((Team)team.GetAffiliate()).HeadCoach;
                                    }
                                    // The associate and assistant are promoted only into the major
                                    // head coach slot, and only when under contract and already
                                    // holding that role.
                                    if (team.AssociateCoach != null && team.AssociateCoach.Contract != null && team.AssociateCoach.Contract.Length > 0 && team.AssociateCoach.Role == role && role == CoachingRole.MajorHeadCoach)
                                    {
                                        team.AssociateCoach.Promote((int)role, team);
                                    }
                                    else if (team.AssistantCoach != null && team.AssistantCoach.Contract != null && team.AssistantCoach.Contract.Length > 0 && team.AssistantCoach.Role == role && role == CoachingRole.MajorHeadCoach)
                                    {
                                        team.AssistantCoach.Promote((int)role, team);
                                    }
                                    else if (targetPromoteCoach != null && targetPromoteCoach.Contract != null && targetPromoteCoach.Contract.Length > 0 && targetPromoteCoach.Role == role && role != CoachingRole.MinorHeadCoach)
                                    {
                                        targetPromoteCoach.Promote((int)role, team);
                                    }
                                    else
                                    {
                                        calculate = true;
                                    }
                                }
                            }
                        }
                    }

                    // A fresh search takes the best free coach; when none fits under the cap a
                    // random Good coach is created and hired so the slot never stays empty.
                    if (calculate)
                    {
                        Coach best = (Coach)FindBestCoachAvailable(team, (int)role, null);
                        if (best == null)
                        {
                            CoachingGoodness goodness = CoachingGoodness.Good;
                            // Style is drawn from three values; the birth year falls from 60 to 40
                            // years before the current year, and days stop at 28 so every month
                            // yields a valid date.
                            PlayStyle style = (PlayStyle)Generator.Next(0, 3);
                            Country country = Generator.Next(0, 2) == 0 ? Country.Canada : Country.USA;
                            int yearBirth = Generator.Next(Year - 60, Year - 39);
                            int monthBirth = Generator.Next(1, 13);
                            int dayBirth = Generator.Next(1, 29);


                            (string firstName, string lastName) = GetNameFromCountry(country);
                            Coach coachRnd = (Coach)Factory.LegacyCoach(GetId(), firstName, lastName, country, new DateTime(yearBirth, monthBirth, dayBirth), 60, 180, Handed.Right);
                            coachRnd.GenerateCoach((int)role, goodness, style);
                            coachRnd.Hire(coachRnd.GetAskingSalary(), coachRnd.GetAskingLenght(), (int)role, team);

                            CoachList.Add(coachRnd);

                            // Each pass cuts every listed coach's salary by 5% (1,000,000 becomes
                            // 950,000) and repeats while the coach cap hit is at or above the cap.
                            while (team.GetCoachSalaryCapHit() >= team.GetCoachSalaryCap())
                            {
                                // As in the loop in GenerateTeamCoaches, null entries in
                                // team.Coaches are skipped.
                                foreach (Coach c in team.Coaches.Where(x => x != null))
                                {
                                    c.Contract.Salary = Convert.ToInt32(c.Contract.Salary * 0.95f);
                                }
                            }
                        }
                        else
                        {
                            best.Hire(best.GetAskingSalary(), best.GetAskingLenght(), (int)role, team);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks among unemployed coaches of the given role whose asking salary is strictly below
        /// the team's coach cap space, optionally excluding butNot. Best fit to the team's status
        /// and play style wins, then the younger, then the higher overall; returns null when none
        /// qualifies.
        /// </summary>
        public override LegacyCoach FindBestCoachAvailable(LegacyTeam team, int role, LegacyCoach butNot = null)
        {
            return this.CoachList.Where(x => (butNot == null || x.Id != butNot.Id) && !x.Employed && x.GetRole() == role && x.GetAskingSalary() < team.GetCoachCapSpace()).OrderByDescending(x => x.GetMatch(team.Status, team.PlayStyle)).ThenBy(x => x.Age).ThenByDescending(x => x.Overall).FirstOrDefault();
        }

        /// <summary>
        /// Fills empty coaching slots for every team (and for minor teams when enabled), then tops
        /// up the free-agent coach pool. Custom coaches are placed first so their slots are not
        /// overwritten.
        /// </summary>
        public override void GenerateTeamCoaches()
        {
            this.SetCustomCoaches();

            foreach (Team team in TeamList)
            {
                // Slots 0..2 are the head, associate and assistant coaches. Slot 0 gets the major
                // head coach role and the rest get the assistant role. A hired assistant takes the
                // assistant slot (2) first, so the second pass checks slot 2 and the third slot 1.
                for (int i = 0; i < 3; i++)
                {
                    // The list is rebuilt each pass, so every slot draws from all three goodness
                    // levels.
                    List<CoachingGoodness> testGoodness = new List<CoachingGoodness>() { CoachingGoodness.Bad, CoachingGoodness.Average, CoachingGoodness.Good };
                    if (team.Coaches[i == 0 ? 0 : 3 - i] == null)
                    {
                        CoachingGoodness goodness;
                        CoachingRole role = i == 0 ? CoachingRole.MajorHeadCoach : CoachingRole.MajorAssistantCoach;

                        if (role == CoachingRole.MajorHeadCoach)
                        {
                            // Two of the twenty values from this draw make a head coach Bad, a 10%
                            // chance; otherwise index 1 or 2 picks Average or Good.
                            if (Generator.Next(0, 20) <= 1)
                                goodness = CoachingGoodness.Bad;
                            else
                                goodness = testGoodness[Generator.Next(1, testGoodness.Count)];
                        }
                        else
                        {
                            goodness = testGoodness[Generator.Next(0, testGoodness.Count)];
                        }
                        testGoodness.Remove(goodness);

                        PlayStyle style = (PlayStyle)Generator.Next(0, 3);
                        Country country = Generator.Next(0, 2) == 0 ? Country.Canada : Country.USA;
                        int yearBirth = Generator.Next(Year - 60, Year - 39);
                        int monthBirth = Generator.Next(1, 13);
                        int dayBirth = Generator.Next(1, 29);

                        (string firstName, string lastName) = GetNameFromCountry(country);
                        // Generated coaches are hired into their slot and also kept in CoachList,
                        // so FindBestCoachAvailable sees them later as employed.
                        Coach coachRnd = new Coach(GetId(), firstName, lastName, country, new DateTime(yearBirth, monthBirth, dayBirth));
                        coachRnd.GenerateCoach((int)role, goodness, style);
                        coachRnd.Hire(coachRnd.GetAskingSalary(), coachRnd.GetAskingLenght(), (int)role, team);

                        CoachList.Add(coachRnd);

                        // Same 5% trimming loop as in CoachSigning, repeated until this team's
                        // coach cap hit falls below its cap.
                        while (team.GetCoachSalaryCapHit() >= team.GetCoachSalaryCap())
                        {
                            foreach (Coach c in team.Coaches.Where(x => x != null))
                            {
                                c.Contract.Salary = Convert.ToInt32(c.Contract.Salary * 0.95f);
                            }
                        }
                    }
                }
            }

            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                // Each minor team missing a head coach gets a random one of any goodness, assigned
                // to HeadCoach before Hire is called.
                foreach (Team team in MinorTeamList)
                {
                    if (team.Coaches[0] == null)
                    {
                        CoachingGoodness goodness = (CoachingGoodness)Generator.Next(0, 3);
                        CoachingRole role = CoachingRole.MinorHeadCoach;
                        PlayStyle style = (PlayStyle)Generator.Next(0, 3);
                        Country country = Generator.Next(0, 2) == 0 ? Country.Canada : Country.USA;
                        int yearBirth = Generator.Next(Year - 60, Year - 39);
                        int monthBirth = Generator.Next(1, 13);
                        int dayBirth = Generator.Next(1, 29);

                        (string firstName, string lastName) = GetNameFromCountry(country);
                        Coach coachRnd = new Coach(GetId(), firstName, lastName, country, new DateTime(yearBirth, monthBirth, dayBirth));
                        coachRnd.GenerateCoach((int)role, goodness, style);
                        team.HeadCoach = coachRnd;
                        coachRnd.Hire(coachRnd.GetAskingSalary(), coachRnd.GetAskingLenght(), (int)role, team);

                        CoachList.Add(coachRnd);

                        // The cap check here runs on the affiliate team's coaches, not on the
                        // minor team itself.
                        LegacyTeam affTeam = team.GetAffiliate();
                        while (affTeam.GetCoachSalaryCapHit() >= affTeam.GetCoachSalaryCap())
                        {
                            foreach (Coach c in affTeam.Coaches.Where(x => x != null))
                            {
                                c.Contract.Salary = Convert.ToInt32(c.Contract.Salary * 0.95f);
                            }
                        }
                    }
                }
            }

            // The free-agent pool is topped up last, after all employed coaches are in CoachList,
            // so pool counts exclude them.
            this.GenerateLeagueCoaches();
        }

        /// <summary>
        /// Adds every custom coach to CoachList. An employed one is rehired to their team with
        /// their existing salary and length when that team exists, or released when it does not. A
        /// minor head coach is left as is when minor leagues are off.
        /// </summary>
        private void SetCustomCoaches()
        {
            foreach (Coach c in this.CustomsCoaches)
            {
                if (c.Employed)
                {
                    if (GameConfig.MinorLeague || c.EmployedRole != CoachingRole.MinorHeadCoach)
                    {
                        LegacyTeam t = this.GetTeam(c.TeamId);
                        if (t == null)
                        {
                            c.LeaveTeam();
                        }
                        else
                        {
                            CoachingRole role = c.EmployedRole;
                            c.Hire(c.Contract.Salary, c.Contract.Length, (int)role, t);
                        }
                    }
                }
                this.CoachList.Add(c);
            }
        }

        /// <summary>
        /// Tops up the pool of unemployed coaches per role to a random target, counting only
        /// coaches already free.
        /// </summary>
        public override void GenerateLeagueCoaches()
        {
            int hcLack = CoachList.Count(x => x != null && !x.Employed && x.GetRole() == (int)CoachingRole.MajorHeadCoach);
            int acLack = CoachList.Count(x => x != null && !x.Employed && x.GetRole() == (int)CoachingRole.MajorAssistantCoach);
            int mhcLack = CoachList.Count(x => x != null && !x.Employed && x.GetRole() == (int)CoachingRole.MinorHeadCoach);

            // For example, with 12 free head coaches and a draw of 15, three are added; a draw of
            // 10 gives a negative number that Math.Max turns into 0.
            int hcToAdd = Math.Max(0, Generator.Next(10, 18) - hcLack);
            int acToAdd = Math.Max(0, Generator.Next(16, 25) - acLack);
            int mhcToAdd = Math.Max(0, Generator.Next(20, 35) - mhcLack);

            List<CoachingRole> rolesAdd = new List<CoachingRole>();
            
            for (int i = 0; i < hcToAdd; i++)
            {
                rolesAdd.Add(CoachingRole.MajorHeadCoach); 
            }

            for (int i = 0; i < acToAdd; i++)
            {
                rolesAdd.Add(CoachingRole.MajorAssistantCoach);
            }

            for (int i = 0; i < mhcToAdd; i++)
            {
                rolesAdd.Add(CoachingRole.MinorHeadCoach);
            }

            // Pool coaches are created but never hired. Minor head coaches are generated even when
            // minor leagues are off.
            for (int i = 0; i < rolesAdd.Count; i++)
            {
                CoachingGoodness goodness = (CoachingGoodness)Generator.Next(0, 3);
                CoachingRole role = rolesAdd[i];
                if (role == CoachingRole.MajorHeadCoach)
                {
                    // Head coaches keep the 10% Bad chance; otherwise the +1 lets the exclusive
                    // upper bound include Good.
                    if (Generator.Next(0, 20) <= 1)
                        goodness = CoachingGoodness.Bad;
                    else
                        goodness = (CoachingGoodness)Generator.Next((int)CoachingGoodness.Average, (int)CoachingGoodness.Good + 1);
                }

                PlayStyle style = (PlayStyle)Generator.Next(0, 3);
                Country country = Generator.Next(0, 2) == 0 ? Country.Canada : Country.USA;
                // Pool coaches are younger than slot coaches: born 50 to 40 years before the
                // current year.
                int yearBirth = Generator.Next(Year - 50, Year - 39);
                int monthBirth = Generator.Next(1, 13);
                int dayBirth = Generator.Next(1, 29);

                (string firstName, string lastName) = GetNameFromCountry(country);
                Coach coachRnd = new Coach(GetId(), firstName, lastName, country, new DateTime(yearBirth, monthBirth, dayBirth));
                coachRnd.GenerateCoach((int)role, goodness, style);

                CoachList.Add(coachRnd);
            }
        }

        /// <summary>
        /// Creates at most one strong unsigned player per call.
        /// </summary>
        public override void GenerateOverseaPlayer()
        {
            //For the AI to more easily sign star players
            if (Generator.Next(0, 100) <= 20)
            {
                // Only free agents rated 83 or more are counted when choosing a position.
                List<Athlete> freeAgents = this.GetFreeAgents().Where(x => x.Overall >= 83).ToList();

                List<Position> position = LegacyCore.Utils.Enum<Position>.ToList();
                List<(Position pos, int counter)> champPos = new List<(Position pos, int counter)>();
                foreach (Position pos in position)
                {
                    champPos.Add((pos, freeAgents.Count(x => x.GetPosition() == (int)pos)));
                }
                // Takes the position with the most such free agents; equal counts are ordered by a
                // random key, so ties break at random.
                Position rndPos = champPos.OrderByDescending(x => x.counter).ThenBy(x => Generator.Next(0, 10)).First().pos;

                int rndPType = LegacyCore.Utils.Enum<PlayerType>.Random();

                Country country = GetSecondaryScoutGenerationCountries().Random();
                // A target of 86 with a margin of 2 gives an overall from 84 to 87. The player is
                // aged 27 to 32 years.
                Athlete player = GeneratePlayer(UFA_TEAM_ID, (int)rndPos, rndPType, country, 86, 2, 
                    Potential.Normal, Year - SportLeague.Instance.Generator.Next(27, 33));
                player.AutoGenerated = false;
                player.Contract = null;
                player.Motivation = Motivation.High;
                player.GenerateFace();
                player.YearEligibility = SportLeague.Instance.Year;
            }
        }

        /// <summary>
        /// Builds a free-agent player near a target rating, adds them to PlayerList and, when
        /// asked, to the team with the given id; a missing team is skipped by the null check.
        /// </summary>
        public override Athlete GeneratePlayer(int teamId, int position, int playerType, Country country, int targetOverall, int marginOverall, Potential potential, int birthYear, bool bestLines = true, bool addToTeamList = true)
        {
            Player player;

            (string firstName, string lastName) = GetNameFromCountry(country);
            // Overall and potential are drawn separately from the same range, so potential can
            // come out below overall.
            int overall = Generator.Next(targetOverall - marginOverall, targetOverall + marginOverall);
            int potentialOverall = Generator.Next(targetOverall - marginOverall, targetOverall + marginOverall);
            Handed handed = Handed.Right;
            if (Generator.Next(0, 2) == 0)
                handed = Handed.Left;

            // Height depends on position through the basketball rookie factory, and weight is
            // derived from that height.
            int height = ((RookieFactory)RookieFactory).GetHeight((Position)position);
            int weight = RookieFactory.GetWeight(height);

             //LastContractScore,  YearCareer, YearProLeague, YearPro, YearQuantum(X years from now)

            player = new Player(GetId(), firstName, lastName, country, new DateTime(birthYear, Generator.Next(1, 13), Generator.Next(1, 29)), height, 
                weight, handed, potential, Motivation.High, null, (404, 1, 1, 1, -1), 2.0f, Generator.Next(0, 100), Motivation.Bad, (Position)position, (PlayerType)playerType, overall, potentialOverall);
            player.AutoGenerated = true;
            player.ContractStatus = ContractStatus.FreeAgent;

            // Player and team stat lines are opened for the current year under the given team id.
            player.AddStat(LeagueId.Default, teamId, StatType.Player, Year);
            player.AddStat(LeagueId.Default, teamId, StatType.Team, Year);

            player.TeamId = teamId;
            // Every generated player starts on a one-year minimum-salary contract, which callers
            // may replace or clear.
            player.Contract = new Contract(teamId, MinSalary, 1);
            PlayerList.Add(player);

            if (addToTeamList)
            {
                LegacyTeam team = this.GetTeam(teamId);
                team?.Add(player, true, bestLines, false);
            }

            return player;
        }

        /// <summary>
        /// Adds ten national teams under LeagueId.USports with negative ids from -10 to -19, apart
        /// from club team ids.
        /// </summary>
        protected override void GenerateInternationalTeams()
        {
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -10, "Canada", "CAN", "", new List<Athlete>(), 0, 1, "#c20000", "#111111", "#000000", Country.Canada, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -11, "United States", "USA", "", new List<Athlete>(), 0, 1, "#0e1542", "#ffffff", "#a43139", Country.USA, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -12, "France", "FRA", "", new List<Athlete>(), 1, 1, "#0055A4", "#ffffff", "#EF4135", Country.France, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -13, "Australia", "AUS", "", new List<Athlete>(), 0, 1, "#012169", "#E4002B", "#FFFFFF", Country.Australia, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -14, "Spain", "ESP", "", new List<Athlete>(), 1, 1, "#EF4135", "#FFD100", "#ffffff", Country.Spain, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -15, "Germany", "DEU", "", new List<Athlete>(), 1, 1, "#f8ce46", "#cb291d", "#000000", Country.Germany, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -16, "Brazil", "BRA", "", new List<Athlete>(), 1, 1, "#009639", "#FEDD00", "#002776", Country.Brazil, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -17, "Serbia", "SRB", "", new List<Athlete>(), 0, 1, "#E40046", "#012169", "#FFC72C", Country.Serbia, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -18, "Croatia", "HRV", "", new List<Athlete>(), 0, 1, "#C8102E", "#FFFFFF", "#012169", Country.Croatia, false, false, true));
            this.InternationalTeams.Add(Factory.LegacyTeam(LeagueId.USports, -1, -19, "Lithuania", "LTU", "", new List<Athlete>(), 1, 1, "#FFB81C", "#046A38", "#BE3A34", Country.Lithuania, false, false, true));
        }

        /// <summary>
        /// Orders teams by the requested standing type; Default, ByDivision and ByConference all
        /// rank by point percentage, then differential, then points for, each descending. An
        /// unknown type returns the input list unchanged.
        /// </summary>
        public override List<LegacyTeam> GetStanding(List<LegacyTeam> teams, StandingType standingType = StandingType.Default)
        {
            if (standingType == StandingType.Default)
            {
                return teams.OrderByDescending(x => ((TeamStats)x.Stats).PointPercentage)
                    .ThenByDescending(x => ((TeamStats)x.Stats).Differential).ThenByDescending(x => ((TeamStats)x.Stats).PointsFor).ToList();

            }
            else if (standingType == StandingType.ByDivision)
            {
                // The league is looked up from the first team, so the list must be non-empty.
                // Teams whose division is not in that league are left out of the result.
                BasketballLeague league = (BasketballLeague)Leagues.First(x => x.LeagueId == teams[0].LeagueId);
                List<LegacyTeam> orderedTeams = new List<LegacyTeam>();
                foreach (var division in league.Divisions.OrderBy(x => x.Id))
                {
                    orderedTeams.AddRange(teams.Where(x => x.Division == division.Id)
                    .OrderByDescending(x => ((TeamStats)x.Stats).PointPercentage)
                    .ThenByDescending(x => ((TeamStats)x.Stats).Differential).ThenByDescending(x => ((TeamStats)x.Stats).PointsFor).ToList());
                }
                return orderedTeams;
            }
            else if (standingType == StandingType.ByConference)
            {
                LegacyLeague league = Leagues.First(x => x.LeagueId == teams[0].LeagueId);

                List<LegacyTeam> orderedTeams = new List<LegacyTeam>();

                // Eastern teams come first, then Western; a team in neither conference is left
                // out.
                orderedTeams.AddRange(teams.Where(x => x.Conference == (int)Conference.Eastern)
                .OrderByDescending(x => ((TeamStats)x.Stats).PointPercentage)
                .ThenByDescending(x => ((TeamStats)x.Stats).Differential).ThenByDescending(x => ((TeamStats)x.Stats).PointsFor).ToList());

                orderedTeams.AddRange(teams.Where(x => x.Conference == (int)Conference.Western)
                .OrderByDescending(x => ((TeamStats)x.Stats).PointPercentage)
                .ThenByDescending(x => ((TeamStats)x.Stats).Differential).ThenByDescending(x => ((TeamStats)x.Stats).PointsFor).ToList());

                return orderedTeams;
            }
            else if (standingType == StandingType.Lottery)
            {
                // Only non-playoff teams are listed: lowest lottery handicap first, then the
                // weakest record first on each tie-break.
                List<LegacyTeam> orderedTeams = teams.Where(x => !x.Playoffs).OrderBy(x => x.LotteryHandicap)
                    .ThenBy(x => ((TeamStats)x.Stats).PointPercentage)
                    .ThenBy(x => ((TeamStats)x.Stats).Differential).ThenBy(x => ((TeamStats)x.Stats).PointsFor).ToList();

                return orderedTeams;
            }
            return teams;
        }

        public override List<Country> GetMainScoutGenerationCountries()
        {
            return new List<Country>() { Country.USA, Country.Other };
        }

        public override List<Country> GetSecondaryScoutGenerationCountries()
        {
            return new List<Country>() { Country.Canada, Country.France, Country.Australia, Country.Spain, Country.Germany,
                Country.Brazil, Country.Serbia, Country.Croatia, Country.Lithuania };
        }

        /// <summary>
        /// Restores saved challenge progress when present; otherwise builds thirty World challenges
        /// in sequence and unlocks only the first.
        /// </summary>
        public override void LoadChallenges()
        {
            LegacyChallengeWrapper wrapper = LegacySaveUtil.LoadChallengeProgression();
            if (wrapper == null)
            {
                this.Challenges = new List<LegacyChallenge>();
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 1, 0));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 2, 1));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 3, 2));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 4, 3));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 5, 4));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 6, 5));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 7, 6));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 8, 7));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 9, 8));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 10, 9));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 11, 10));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 12, 11));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 13, 12));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 14, 13));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 15, 14));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 16, 15));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 17, 16));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 18, 17));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 19, 18));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 20, 19));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 21, 20));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 22, 21));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 23, 22));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 24, 23));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 25, 24));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 26, 25));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 27, 26));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 28, 27));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 29, 28));
                this.Challenges.Add(new LegacyChallenge(ChallengeType.World, 3, 30, 29));
                this.Challenges[0].Locked = false;
            }
            else
            {
                wrapper.Load();
                this.Challenges = wrapper.Challenges;
            }
        }

        public override void MidSeasonCoachFiring()
        {
            // Reversing the default standing puts the worst team first.
            List<LegacyTeam> teams = GetStanding(this.TeamList);
            teams.Reverse(); //Reverse lottery order

            // Only the eight worst teams are considered, and among them only non-user teams marked
            // Bottom or Rebuilding. At most one team changes coaches per call because every path
            // ends in break.
            foreach (Team team in teams.Take(8).ToList().Where(x => x.Id != UserTeam.Id && (x.Status == Status.Bottom || x.Status == Status.Rebuilding)))
            {
                LegacyStats teamStats = team.HeadCoach?.GetCurrentSeasonStats();
                // A team without a head coach qualifies at once; otherwise the coach must have 30
                // or more games this season with this same team.
                if (team.HeadCoach == null || teamStats.GamePlayed >= 30 && teamStats.Team == team.Id)
                {
                    // The fired coach is kept so the searches below can exclude him.
                    Coach oldCoach = team.HeadCoach;
                    team.HeadCoach?.Fire();

                    if (team.AssociateCoach != null && team.AssociateCoach.Role == CoachingRole.MajorHeadCoach)
                    {
                        team.AssociateCoach.Promote((int)CoachingRole.MajorHeadCoach, team);
                        // This promotes an assistant who holds the head coach role, then backfills
                        // the assistant slot when an available coach fits.
                        LegacyCoach newCoach = FindBestCoachAvailable(team, (int)CoachingRole.MajorAssistantCoach, oldCoach);
                        newCoach?.Hire(newCoach.GetAskingSalary(), newCoach.GetAskingLenght(), (int)CoachingRole.MajorAssistantCoach, team);
                    }
                    else if (team.AssistantCoach != null && team.AssistantCoach.Role == CoachingRole.MajorHeadCoach)
                    {
                        team.AssistantCoach.Promote((int)CoachingRole.MajorHeadCoach, team);
                        LegacyCoach newCoach = FindBestCoachAvailable(team, (int)CoachingRole.MajorAssistantCoach, oldCoach);
                        newCoach?.Hire(newCoach.GetAskingSalary(), newCoach.GetAskingLenght(), (int)CoachingRole.MajorAssistantCoach, team);
                    }
                    else
                    {
                        // With no staff member holding the head coach role, an outside head coach
                        // is hired. If none fits, the associate is promoted if present, else the
                        // assistant, and a new assistant is sought. With neither, the loop ends
                        // without a new head coach.
                        LegacyCoach newHC = FindBestCoachAvailable(team, (int)CoachingRole.MajorHeadCoach, oldCoach);
                        if (newHC == null)
                        {
                            if (team.AssociateCoach != null)
                            {
                                team.AssociateCoach.Promote((int)CoachingRole.MajorHeadCoach, team);
                                newHC = FindBestCoachAvailable(team, (int)CoachingRole.MajorAssistantCoach, oldCoach);
                                newHC?.Hire(newHC.GetAskingSalary(), newHC.GetAskingLenght(), (int)CoachingRole.MajorAssistantCoach, team);
                            }
                            else if (team.AssistantCoach != null)
                            {
                                team.AssistantCoach.Promote((int)CoachingRole.MajorHeadCoach, team);
                                newHC = FindBestCoachAvailable(team, (int)CoachingRole.MajorAssistantCoach, oldCoach);
                                newHC?.Hire(newHC.GetAskingSalary(), newHC.GetAskingLenght(), (int)CoachingRole.MajorAssistantCoach, team);
                            }
                            else
                                break;
                        }
                        else
                            newHC.Hire(newHC.GetAskingSalary(), newHC.GetAskingLenght(), (int)CoachingRole.MajorHeadCoach, team);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Restricted free agency compensation always returns no picks here.
        /// </summary>
        public override List<LegacyPick> RFACompensation(int salary, int year, LegacyTeam team)
        {
            return new List<LegacyPick>();
        }

        /// <summary>
        /// The estimate is also always an empty list.
        /// </summary>
        public override List<LegacyPick> RFACompensationEstimate(int salary, int year)
        {
            return new List<LegacyPick>();
        }

        public override void RFAToUFA()
        {
            
        }

        public override List<Athlete> Search(Country? country, int[] position, Handed? handed, int? playertype, Potential? potential, Motivation? motivation, int ageMin, int ageMax, int overallMin, int overallMax, int salaryMin, int salaryMax, int lenghtMin, int lenghtMax, int minDefense, int maxDefense, int minOffense, int maxOffense, Motivation? injury, Motivation? discipline)
        {
            List<Athlete> players = new List<Athlete>();
                
            players = (from x in PlayerList
                       where !x.AutoGenerated
                          && (!country.HasValue || x.Nationality == country.Value)
                          && (position == null || position.Count(y => y == x.GetPosition()) > 0)
                          && (!playertype.HasValue || x.GetPlayerType() == playertype.Value)
                          && (!handed.HasValue || x.Handed == handed.Value)
                          && (!potential.HasValue || x.Potential == potential.Value)
                          && (!motivation.HasValue || x.Motivation == motivation.Value)
                          && (!discipline.HasValue || x.Discipline == discipline.Value)
                          && (!injury.HasValue || (int)x.Health == (int)injury.Value - 1)
                          && x.Age >= ageMin
                          && (ageMax > 0 ? x.Age <= ageMax : true)
                          && (x.Overall) >= overallMin
                          && (overallMax > 0 ? x.Overall <= overallMax : true)
                          && (((Player)x).Offense) >= minOffense
                          && (maxOffense > 0 ? ((Player)x).Offense <= maxOffense : true)
                          && ((Player)x).Defense >= minDefense
                          && (maxDefense > 0 ? ((Player)x).Defense <= maxDefense : true)

                       select x).ToList();

            // When all four contract bounds are zero, players without contracts stay in the
            // result.
            if (salaryMin == 0 && salaryMax == 0 && lenghtMin == 0 && lenghtMax == 0)
                return players.OrderByDescending(x => x.Overall).ToList();

            // Any non-zero contract bound drops players with no contract or a zero-length one.
            players = players.Where(x => x.Contract != null
                          && x.Contract.Salary >= salaryMin
                          && (salaryMax > 0 ? x.Contract.Salary <= salaryMax : true)
                          && x.Contract.Length > 0
                          && x.Contract.Length >= lenghtMin
                          && (lenghtMax > 0 ? x.Contract.Length <= lenghtMax : true)).ToList();
            return players.OrderByDescending(x => x.Overall).ToList();
        }

        /// <summary>
        /// Moves the league to a shortened season beginning in June of the prior year, with a fixed
        /// draft order and playoff field.
        /// </summary>
        public override void SetJuneAsStartingDate(bool expansion)
        {
            this.SetBaseYear(YEAR - 1);
            this.ShortenedSeason = true;

            // orderPick has 30 team ids and its last 16 are exactly the ids in playoffsTeam. So
            // playoff teams get handicaps 15 to 30, non-playoff teams 1 to 14, and a team id in
            // neither gets 0.
            int[] orderPick = new int[] { 25, 10, 20, 15, 9, 5, 8, 14, 13, 30, 24, 29, 12, 28, 23, 19, 4, 27, 3, 11, 26, 17, 18, 7, 16, 1, 22, 21, 2, 6 };
            int[] playoffsTeam = new int[] { 23, 19, 4, 27, 3, 11, 26, 17, 18, 7, 16, 1, 22, 21, 2, 6 };
            foreach (Team team in this.TeamList)
            {
                int index = Array.IndexOf(orderPick, team.Id) + 1;
                team.LotteryHandicap = index;
                team.Playoffs = Array.IndexOf(playoffsTeam, team.Id) >= 0;

                ((TeamStats)team.Stats).Win = index;
            }

            // Every day before the first one matching month 6, day 20 is removed; First throws if
            // no such day exists.
            int dayId = this.DayManager.DayList.First(x => x.Date.Month == 6 && x.Date.Day == 20).Id;
            this.DayManager.DayList.RemoveAll((LegacyDay x) => x.Id < dayId);
            // Rookies eligible for this year's draft get their scouting data reshuffled.
            foreach (var rookie in RookieList.Where(x => x.DraftEligibility == this.Year))
            {
                ((Rookie)rookie).RandomiseScoutingInformation();
            }
        }

        /// <summary>
        /// Tops up this year's rookie class to a fixed count per draft class: 1, 2, 2, 5, 10 and 10
        /// for the first six, and two per team for the seventh.
        /// </summary>
        protected override void GenerateRookies(List<LegacyRookie> thisYearGenerated, int year)
        {
            // The first class gets one rookie only when none was generated yet.
            if (thisYearGenerated.Count(x => x.DraftClass == DraftClass.First) == 0)
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.First, year));
            }

            int counter = 0;
            while (counter < 2 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Second))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Second, year));
                counter++;
            }

            counter = 0;
            while (counter < 2 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Third))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Third, year));
                counter++;
            }

            counter = 0;
            while (counter < 5 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Fourth))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Fourth, year));
                counter++;
            }

            counter = 0;
            while (counter < 10 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Fifth))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Fifth, year));
                counter++;
            }

            counter = 0;
            while (counter < 10 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Sixth))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Sixth, year));
                counter++;
            }

            counter = 0;
            // With 30 teams and 55 seventh-class rookies already generated, five more are added; a
            // count already at or above the quota adds none.
            while (counter < this.TeamList.Count * 2 - thisYearGenerated.Count(x => x.DraftClass == DraftClass.Seventh))
            {
                this.RookieList.Add(this.RookieFactory.GetRookie(DraftClass.Seventh, year));
                counter++;
            }
        }

        /// <summary>
        /// Fourteen lottery weights that add up to 1000.
        /// </summary>
        protected override List<int> GetLotteryOdds()
        {
            return new List<int>() { 140, 140, 140, 125, 105, 90, 75, 60, 45, 30, 20, 13, 12, 5 };
        }

        /// <summary>
        /// Fills the draft order after the lottery picks, mutating and returning the given list.
        /// </summary>
        protected override List<LegacyTeam> PickFromPlayoffsPosition(List<LegacyTeam> order)
        {
            List<LegacyTeam> standing = this.GetStanding(this.TeamList);
            // Teams the lottery already placed are removed. The rest are appended worst-first
            // after reversing the default standing, non-playoff teams before playoff teams.
            standing.RemoveAll(x => order.Count(y => y.Id == x.Id) > 0);
            standing.Reverse(); //Reverse lottery
            // OrderBy is stable, so within each group the worst-first order from the reversal is
            // kept.
            order.AddRange(standing.OrderBy(x => x.Playoffs));
            return order;
        }

        /// <summary>
        /// The regular season opens on a fixed month and day of the league's current year.
        /// </summary>
        protected override DateTime GetSeasonStartDay()
        {
            return new DateTime(SportLeague.Instance.Year, 10, 16);
        }

        protected override int GetSeasonDayLength()
        {
            // Number of days the regular season spans.
            return 177;
        }
    }
}
