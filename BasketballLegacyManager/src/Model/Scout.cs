/*
 * Scout that sorts countries into two regions: index 0 for USA, and index 1, returned as EUR, for
 * every other country including null.
 */
using LegacyCore.Model;
using System;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
	[Serializable]
	public class Scout : LegacyScout
	{
		public Scout(int id, string firstname, string lastname, LegacyCore.Utils.Country country, DateTime birthday, Motivation tier, bool greedy) : 
			base(id, firstname, lastname, country, birthday, tier, greedy)
		{
			
		}

		protected override void SetRegionPair()
		{
			// The single region entry is USA for an American scout and EUR for any other
			// nationality.
			RegionPair = new Country[] { Nationality == Country.USA ? Country.USA : Country.EUR };
		}

		public override int GetRegionIndex(Country? country)
		{
			if (country == Country.USA)
				return 0;
			else
				return 1;
		}

		public override Country GetCountryFromIndex(int index)
		{
			if (index == 0)
				return Country.USA;
			else
				return Country.EUR;
		}
	}
}
