namespace ObleZa.SilentHunter5.Tests {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using Xunit;

	// Every test reads the stand-in install folder under stubs/. Sea folders are listed in the
	// file system's order, so no test depends on the order of categories or ships.
	public class RalvoNoTests {
		private static readonly DateTime	anydate = new DateTime();

		private static RalvoNo load() {
			return new RalvoNo(Path.Combine(AppContext.BaseDirectory, "stubs"));
		}

		private static RalvoNo loadat(string category) {
			RalvoNo							manual = load();

			while (manual.GetCurrentCategory() != category) {
				manual.NextCategory(anydate);
			}
			return manual;
		}

		private static List<string> categoriesof(RalvoNo manual) {
			List<string>					found = new List<string>();

			for (int i = 0; i < 3; i++) {
				found.Add(manual.NextCategory(anydate));
			}
			found.Sort();
			return found;
		}

		[Fact]
		public void loadreadsthemanual() {
			StringWriter					log = new StringWriter();
			TextWriterTraceListener			listener = new TextWriterTraceListener(log);

			Trace.Listeners.Add(listener);
			RalvoNo							manual = load();
			listener.Flush();
			Trace.Listeners.Remove(listener);
			Assert.Contains("ClassName=Fletcher class", log.ToString());
			Assert.NotNull(manual.GetCurrentShipInCategory()[0]);
			Assert.Equal(new List<string> { "Battleship", "CL", "Destroyer" }, categoriesof(manual));
			Assert.False(manual.SetSOANToUnit("Tug", anydate));
			Assert.True(manual.SetSOANToUnit("Fletcher class", anydate));
			RalvoNo.datesandcountriesstruct	fletcher = Assert.Single(manual.GetCurrentShipCountriesADDD());
			Assert.Equal("USA", fletcher.countryname);
			Assert.Equal("United States", fletcher.realcountryname);
			Assert.Equal(new DateTime(1942, 6, 1), fletcher.startdate);
			Assert.Equal(new DateTime(1946, 1, 1), fletcher.enddate);
		}

		[Fact]
		public void acategoryofoneshipshowsit() {
			RalvoNo							manual = loadat("Battleship");

			Assert.Equal(new List<string> { "Iowa", "BBIowa" }, manual.GetCurrentShipInCategory());
			Assert.Equal("Iowa", manual.NextShipInCategory(anydate)[0]);
			Assert.Equal("Iowa", manual.PreviousShipInCategory(anydate)[0]);
		}

		[Fact]
		public void afiltersetonthefirstshipreachesthelastandpreviousstaysonit() {
			RalvoNo							manual = loadat("Destroyer");
			string							last = manual.PreviousShipInCategory(anydate)[0];

			manual.NextShipInCategory(anydate);
			manual.SetBowShapeFilter(last == "Clemson" ? "plumb" : "raked", anydate);
			Assert.Equal(last, manual.GetCurrentShipInCategory()[0]);
			Assert.Equal(last, manual.PreviousShipInCategory(anydate)[0]);
		}
	}
}
