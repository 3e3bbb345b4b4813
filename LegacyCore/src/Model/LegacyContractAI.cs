/*
 * Declares the contract and free-agency decisions that each sport's AI must supply, as abstract
 * methods with no shared state; LegacyDay.RunEvents calls ContractExtension through the league's
 * ContractAI on contract-extension days.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract class LegacyContractAI
    {
        public abstract void ContractExtension();
        public abstract void FreeAgency(int minOverall, bool soft);
        public abstract void FreeAgencyProspects();
        public abstract void SuperFix(LegacyNeeds need);
        public abstract void SuperFixFreeAgent(int overall);
        public abstract void SuperFixRfa(bool trade);
        public abstract void SuperFixRfaOffer();
    }
}
