using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public class LegacySaveFile
    {
        public LegacySaveFile(LegacyChallenge challenge)
        {
            throw new NotImplementedException();
        }
        public LegacySaveFile(string content)
        {
            throw new NotImplementedException();
        }
        public string BasePath { get; set; }
        public void Delete()
        {
            throw new NotImplementedException();
        }
        public void DeleteZip()
        {
            throw new NotImplementedException();
        }
        public LegacySaveFile Duplicate()
        {
            throw new NotImplementedException();
        }
        public string FolderPath { get; set; }
        public float GetSize()
        {
            throw new NotImplementedException();
        }
        public bool HasAutoSave()
        {
            throw new NotImplementedException();
        }
        public bool HasSave()
        {
            throw new NotImplementedException();
        }
        public string Name { get; set; }
        public void Rename(string name)
        {
            throw new NotImplementedException();
        }
        public void Save(LegacySaveUtil util, bool auto)
        {
            throw new NotImplementedException();
        }
        public int TeamId { get; set; }
        public int Year { get; set; }
        public void Zip()
        {
            throw new NotImplementedException();
        }
        public Athlete GetRetired(int year, int id)
        {
            throw new NotImplementedException();
        }
    }
}
