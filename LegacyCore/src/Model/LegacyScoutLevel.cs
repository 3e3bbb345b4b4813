/*
 * Holds four integer scout-level constants, numbered 1 to 4 in the order GOOD, VERY_GOOD,
 * PRETTY_GOOD, EXCELLENT.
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
    public static class LegacyScoutLevel
    {
        public const int GOOD = 1;
        public const int VERY_GOOD = 2;
        public const int PRETTY_GOOD = 3;
        public const int EXCELLENT = 4;
    }
}
