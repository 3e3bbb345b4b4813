/*
 * Abstracts file access for core code: deleting a path, reading custom picks and players as
 * strings, and opening pick and rookie data as streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace LegacyCore.Interface
{
    public interface IFileLoader
    {
        void Delete(string path);
        string LoadCustomPick();
        string LoadCustomPlayer();
        Stream LoadOriginalPicks();
        Stream LoadOriginalRookies();
        string Path();
    }
}
