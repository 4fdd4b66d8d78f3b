/*
 * Lists a game install's ship data from the command line, optionally keeping only ships in service
 * on a date given as yyyyMMdd. Main builds a RalvoNo on the install folder and walks its
 * categories in an outer loop and each category's ships in an inner loop. Both loops stop once
 * browsing comes back to where it started.
 */
namespace ObleZa.SilentHunter5.Example {
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	// Lists every category of an install folder with its ships, their Sea folders, countries and
	// dates: dotnet run --project example -- <installfolder> [yyyyMMdd]
	public static class Program {
		public static void Main(string[] args) {
			RalvoNo							manual = new RalvoNo(args[0]);
			// When no date argument is given this stays at DateTime's default and is still passed
			// to every Next call.
			DateTime						cgdt = new DateTime();

			if (args.Length > 1) {
				cgdt = DateTime.ParseExact(args[1], "yyyyMMdd", CultureInfo.InvariantCulture);
				manual.SetServiceFilter("inservice", cgdt);
				Console.WriteLine("In service on " + cgdt.ToString("yyyy-MM-dd"));
			}
			string							firstcategory = manual.GetCurrentCategory();
			string							category = firstcategory;
			// The loop ends once NextCategory returns the starting name again, so it relies on
			// category browsing wrapping around.
			do {
				Console.WriteLine(category);
				List<string>				firstship = manual.GetCurrentShipInCategory();
				List<string>				ship = firstship;
				// A null name means no ship in this category passes the active filters.
				while (ship[0] != null) {
					Console.WriteLine("\t" + ship[0] + "\t(Sea folder " + ship[1] + ")");
					foreach (RalvoNo.datesandcountriesstruct country in manual.GetCurrentShipCountriesADDD()) {
						Console.WriteLine("\t\t" + country.countryname + " (" + country.realcountryname + ")\t" + country.startdate.ToString("yyyy-MM-dd") + " to " + country.enddate.ToString("yyyy-MM-dd"));
					}
					ship = manual.NextShipInCategory(cgdt);
					// Ships are compared by Sea folder: reaching the first ship's folder again
					// means the category has wrapped around.
					if (ship[1] == firstship[1]) {
						break;
					}
				}
				category = manual.NextCategory(cgdt);
			} while (category != firstcategory);
			manual.Destroy();
		}
	}
}
