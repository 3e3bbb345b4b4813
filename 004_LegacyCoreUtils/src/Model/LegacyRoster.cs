using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public class LegacyRoster
    {
        public LegacyRoster(string path)
        {
            throw new NotImplementedException();
        }
        public string GetFace(int id, bool b = false)
        {
            throw new NotImplementedException();
        }
        public void DeleteCustoms()
        {
            throw new NotImplementedException();
        }
        public void DeleteLeague(int id)
        {
            throw new NotImplementedException();
        }
        public void DeletePick(int id)
        {
            throw new NotImplementedException();
        }
        public void DeletePlayer(int id)
        {
            throw new NotImplementedException();
        }
        public void DeleteRookie(int id)
        {
            throw new NotImplementedException();
        }
        public void DeleteTeam(int id)
        {
            throw new NotImplementedException();
        }
        public string GetFaces()
        {
            throw new NotImplementedException();
        }
        public string GetLogos()
        {
            throw new NotImplementedException();
        }
        public void SaveCoaches(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveDivision(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveLeague(string content)
        {
            throw new NotImplementedException();
        }
        public void SavePick(string content)
        {
            throw new NotImplementedException();
        }
        public void SavePlayer(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveRookie(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveTrophies(string content)
        {
            throw new NotImplementedException();
        }
        public bool Active { get; set; }
        public void Delete()
        {
            throw new NotImplementedException();
        }
        public LegacyRoster Duplicate(string name, string folder = null)
        {
            throw new NotImplementedException();
        }
        public bool Editable { get; set; }
        public float GetSize()
        {
            throw new NotImplementedException();
        }
        public bool IsValid()
        {
            throw new NotImplementedException();
        }
        public bool MergeCoaches(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeCustomDraftPicks(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeCustomPlayers(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeCustomRookies(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeFacepack(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeLeague(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeNamepack(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeStats(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeTeam(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public string Name { get; set; }
        public void Rename(string name)
        {
            throw new NotImplementedException();
        }
        public string RootPath { get; set; }
        public void SetActive(bool active)
        {
            throw new NotImplementedException();
        }
        public string GetFace(string id, bool b = false)
        {
            throw new NotImplementedException();
        }
        public string GetLogo(string id)
        {
            throw new NotImplementedException();
        }
        public string GetLogo(int id)
        {
            throw new NotImplementedException();
        }
        public void SaveTeam(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveJersey(string content)
        {
            throw new NotImplementedException();
        }
        public void DeleteRetired(int teamId)
        {
            throw new NotImplementedException();
        }
        public void SaveRetired(string content)
        {
            throw new NotImplementedException();
        }
    }
}
