/*
 * Tests RalvoNo against a small install folder under stubs/ that has three categories (Battleship,
 * CL, Destroyer). The tests cover browsing categories and ships in both directions, jumping to a
 * ship by name, and country translation and dates. They also check how look, island, funnel and
 * service filters combine, and how resets work.
 */
namespace ObleZa.SilentHunter5.Tests {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using Xunit;

	// Every test reads the stand-in install folder under stubs/. Sea folders are listed in the
	// file system's order, so no test depends on the order of categories or ships.
	public class RalvoNoTests {
		/// <summary>
		/// Stands in where a call needs a date that does not matter to the test.
		/// </summary>
		private static readonly DateTime	anydate = new DateTime();
		/// <summary>
		/// Kept in name order so the joined result of passing is fixed whatever order the ships
		/// were found in.
		/// </summary>
		private static readonly string[]	ships = { "Clemson", "Fletcher class", "Iowa", "Mogami" };
		/// <summary>
		/// What the ship getters are asserted to return when no ship passes.
		/// </summary>
		private static readonly List<string>	noship = new List<string> { null, null };

		private static RalvoNo load() {
			return new RalvoNo(Path.Combine(AppContext.BaseDirectory, "stubs"));
		}

		private static RalvoNo showcategory(RalvoNo manual, string category) {
			// Three steps are enough to reach any of the stub's three categories; the assert below
			// fails the test if the category was never found.
			for (int i = 0; i < 3 && manual.GetCurrentCategory() != category; i++) {
				manual.NextCategory(anydate);
			}
			Assert.Equal(category, manual.GetCurrentCategory());
			return manual;
		}

		private static List<string> categoriesof(RalvoNo manual) {
			List<string>					found = new List<string>();

			// With three categories and wrapping, three Next calls visit each one once; sorting
			// removes the dependence on folder order.
			for (int i = 0; i < 3; i++) {
				found.Add(manual.NextCategory(anydate));
			}
			found.Sort();
			return found;
		}

		// The ships that pass the filters on cgdt, found by jumping to each by name.
		private static string passing(RalvoNo manual, DateTime cgdt) {
			// SetSOANToUnit also moves the selection to each ship that passes, so callers must not
			// rely on the current ship afterwards.
			return string.Join(",", ships.Where(ship => manual.SetSOANToUnit(ship, cgdt)));
		}

		private static string countriesof(RalvoNo manual) {
			// Sorted so that the order in which countries were read cannot change the expected
			// string.
			return string.Join(",", manual.GetCurrentShipCountriesADDD().Select(country => country.countryname + "=" + country.realcountryname + " " + country.startdate.ToString("yyyyMMdd") + "-" + country.enddate.ToString("yyyyMMdd")).OrderBy(country => country));
		}

		[Fact]
		public void loadreadsthemanual() {
			// Captures Trace output during loading; the listener is removed again so later tests
			// do not write into this log.
			StringWriter					log = new StringWriter();
			TextWriterTraceListener			listener = new TextWriterTraceListener(log);

			Trace.Listeners.Add(listener);
			RalvoNo							manual = load();
			listener.Flush();
			Trace.Listeners.Remove(listener);
			Assert.Contains("ClassName=Fletcher class", log.ToString());
			Assert.NotNull(manual.GetCurrentShipInCategory()[0]);
			Assert.Equal(new List<string> { "Battleship", "CL", "Destroyer" }, categoriesof(manual));
			// Tug is not in the stub folder, so the jump fails.
			Assert.False(manual.SetSOANToUnit("Tug", anydate));
			Assert.True(manual.SetSOANToUnit("Fletcher class", anydate));
			RalvoNo.datesandcountriesstruct	fletcher = Assert.Single(manual.GetCurrentShipCountriesADDD());
			Assert.Equal("USA", fletcher.countryname);
			Assert.Equal("United States", fletcher.realcountryname);
			Assert.Equal(new DateTime(1942, 6, 1), fletcher.startdate);
			Assert.Equal(new DateTime(1946, 1, 1), fletcher.enddate);
		}

		[Fact]
		public void categoriesbrowsebothwaysandselectthefirstpassingship() {
			RalvoNo							manual = load();
			string							first = manual.GetCurrentCategory();
			string							second = manual.NextCategory(anydate);

			Assert.Equal(second, manual.GetCurrentCategory());
			Assert.Equal(first, manual.PreviousCategory(anydate));
			// From the first category, Previous wraps to the last, which must differ from both
			// others; Next from there wraps back to the first.
			string							last = manual.PreviousCategory(anydate);
			Assert.DoesNotContain(last, new[] { first, second });
			Assert.Equal(first, manual.NextCategory(anydate));
			// With only plumb bows passing, Destroyer shows Clemson and Battleship shows no ship.
			manual.SetBowShapeFilter("plumb", anydate);
			Assert.Equal("Clemson", showcategory(manual, "Destroyer").GetCurrentShipInCategory()[0]);
			Assert.Equal(noship, showcategory(manual, "Battleship").GetCurrentShipInCategory());
		}

		[Fact]
		public void shipsbrowsebothwaysandgivenothingwhennonepasses() {
			RalvoNo							manual = showcategory(load(), "Destroyer");
			List<string>					first = manual.GetCurrentShipInCategory();
			List<string>					second = manual.NextShipInCategory(anydate);

			Assert.Contains(new List<string> { "Fletcher class", "DDFletcher" }, new[] { first, second });
			Assert.Contains(new List<string> { "Clemson", "DDClemson" }, new[] { first, second });
			// With two destroyers, Next from the second wraps to the first and Previous from the
			// first wraps to the second.
			Assert.Equal(first, manual.NextShipInCategory(anydate));
			Assert.Equal(second, manual.PreviousShipInCategory(anydate));
			// No destroyer passes a mid island alone, so current, next and previous all give no
			// ship.
			manual.SetIslandFilter("mid", anydate);
			Assert.Equal(noship, manual.GetCurrentShipInCategory());
			Assert.Equal(noship, manual.NextShipInCategory(anydate));
			Assert.Equal(noship, manual.PreviousShipInCategory(anydate));
		}

		[Fact]
		public void acategoryofoneshipshowsit() {
			RalvoNo							manual = showcategory(load(), "Battleship");

			Assert.Equal(new List<string> { "Iowa", "BBIowa" }, manual.GetCurrentShipInCategory());
			// In a one-ship category, browsing either way stays on that ship.
			Assert.Equal("Iowa", manual.NextShipInCategory(anydate)[0]);
			Assert.Equal("Iowa", manual.PreviousShipInCategory(anydate)[0]);
		}

		[Fact]
		public void afiltersetonthefirstshipreachesthelastandpreviousstaysonit() {
			RalvoNo							manual = showcategory(load(), "Destroyer");
			// Previous from the first ship gives the last; Next then returns to the first. The
			// filter is chosen so that only the last ship passes (Clemson is plumb, Fletcher
			// raked), so the selection moves off the first ship.
			string							last = manual.PreviousShipInCategory(anydate)[0];

			manual.NextShipInCategory(anydate);
			manual.SetBowShapeFilter(last == "Clemson" ? "plumb" : "raked", anydate);
			Assert.Equal(last, manual.GetCurrentShipInCategory()[0]);
			Assert.Equal(last, manual.PreviousShipInCategory(anydate)[0]);
		}

		[Fact]
		public void ashipgivesitscountriestranslatedandtheirdates() {
			RalvoNo							manual = load();

			manual.SetSOANToUnit("Clemson", anydate);
			// Clemson served two countries, with both names translated and each with its own
			// dates.
			Assert.Equal("GB=Great Britain 19400901-19450601,USA=United States 19200101-19400901", countriesof(manual));
			manual.SetSOANToUnit("Mogami", anydate);
			// JAP has no translation, so its real name repeats the code; Agano, next in CL, has no
			// countries at all.
			Assert.Equal("JAP=JAP 19350728-19441025", countriesof(manual));
			Assert.Equal("Agano", manual.NextShipInCategory(anydate)[0]);
			Assert.Equal("", countriesof(manual));
		}

		[Fact]
		public void lookfilterstoggleandpasswithinanyoptionandacrosseverygroup() {
			RalvoNo							manual = load();

			// Options of one group combine as "any of" and groups as "all of". Setting an option a
			// second time turns it off again, and "clear" empties a group. For example, plumb and
			// raked with composite give Clemson and Iowa, and removing raked leaves Clemson.
			manual.SetBowShapeFilter("raked", anydate);
			Assert.Equal("Fletcher class,Iowa", passing(manual, anydate));
			manual.SetSuperstructureFilter("composite", anydate);
			Assert.Equal("Iowa", passing(manual, anydate));
			manual.SetBowShapeFilter("plumb", anydate);
			Assert.Equal("Clemson,Iowa", passing(manual, anydate));
			manual.SetBowShapeFilter("raked", anydate);
			Assert.Equal("Clemson", passing(manual, anydate));
			manual.SetSuperstructureFilter("clear", anydate);
			Assert.Equal("Clemson,Mogami", passing(manual, anydate));
			List<string>					shown = manual.GetCurrentShipInCategory();
			// Adding curved widens the bow options, so the shown ship stays and the passing ships
			// do not change.
			manual.SetBowShapeFilter("curved", anydate);
			Assert.Equal(shown, manual.GetCurrentShipInCategory());
			Assert.Equal("Clemson,Mogami", passing(manual, anydate));
		}

		[Fact]
		public void islandsandfunnelsmatchbydigit() {
			RalvoNo							manual = load();

			// Island options add up: bow gives Clemson, then stern adds Fletcher class, then mid
			// adds Iowa.
			manual.SetIslandFilter("bow", anydate);
			Assert.Equal("Clemson", passing(manual, anydate));
			manual.SetIslandFilter("stern", anydate);
			Assert.Equal("Clemson,Fletcher class", passing(manual, anydate));
			manual.SetIslandFilter("mid", anydate);
			Assert.Equal("Clemson,Fletcher class,Iowa", passing(manual, anydate));
			manual.SetIslandFilter("clear", anydate);
			manual.SetFunnelsFilter("three", anydate);
			Assert.Equal("Clemson", passing(manual, anydate));
			manual.SetFunnelsFilter("one", anydate);
			Assert.Equal("Clemson,Mogami", passing(manual, anydate));
		}

		[Fact]
		public void servicefilterkeepsonlyshipsinserviceonthedate() {
			RalvoNo							manual = showcategory(load(), "Battleship");

			manual.SetServiceFilter("inservice", new DateTime(1941, 1, 1));
			// After "sometimes" the all-units flag is still false and Iowa is still hidden; only
			// "all" turns the service filter off.
			manual.SetServiceFilter("sometimes", anydate);
			Assert.False(manual.GetAllUnitsFilter());
			Assert.Equal(noship, manual.GetCurrentShipInCategory());
			manual.SetServiceFilter("all", anydate);
			Assert.True(manual.GetAllUnitsFilter());
			Assert.Equal("Iowa", manual.GetCurrentShipInCategory()[0]);
		}

		[Fact]
		public void inserviceisfromappearanceuptodisappearanceinanycountry() {
			RalvoNo							manual = load();

			// The date tested is the one given to each jump, not the one set here. Fletcher class
			// passes on its start date 1942-06-01 but not on its end date 1946-01-01, so the start
			// counts and the end does not. Clemson passes in 1942 through its British dates.
			manual.SetServiceFilter("inservice", anydate);
			Assert.Equal("Clemson", passing(manual, new DateTime(1930, 1, 1)));
			Assert.Equal("Clemson,Fletcher class,Mogami", passing(manual, new DateTime(1942, 6, 1)));
			Assert.Equal("", passing(manual, new DateTime(1946, 1, 1)));
		}

		[Fact]
		public void clearallfiltersandinitializeresetandsearchagain() {
			RalvoNo							manual = load();
			string							category = manual.GetCurrentCategory();
			List<string>					ship = manual.GetCurrentShipInCategory();

			manual.SetBowShapeFilter("plumb", anydate);
			manual.SetServiceFilter("inservice", anydate);
			showcategory(manual, "Battleship");
			// ClearAllFilters keeps the current category and shows its ship again; Initialize also
			// goes back to the category and ship shown after loading.
			manual.ClearAllFilters(anydate);
			Assert.True(manual.GetAllUnitsFilter());
			Assert.Equal("Iowa", manual.GetCurrentShipInCategory()[0]);
			Assert.Equal(string.Join(",", ships), passing(manual, anydate));
			manual.SetIslandFilter("bow", anydate);
			manual.SetServiceFilter("inservice", anydate);
			manual.Initialize(anydate);
			Assert.True(manual.GetAllUnitsFilter());
			Assert.Equal(category, manual.GetCurrentCategory());
			Assert.Equal(ship, manual.GetCurrentShipInCategory());
			Assert.Equal(string.Join(",", ships), passing(manual, anydate));
		}

		[Fact]
		public void jumpingtoashipbynameselectsitonlywhenitpasses() {
			RalvoNo							manual = load();

			Assert.True(manual.SetSOANToUnit("Mogami", anydate));
			Assert.Equal("CL", manual.GetCurrentCategory());
			Assert.Equal(new List<string> { "Mogami", "CLMogami" }, manual.GetCurrentShipInCategory());
			// Yamato is not in the stub and Iowa is not plumb, so both jumps fail and the
			// selection stays on Mogami in CL.
			manual.SetBowShapeFilter("plumb", anydate);
			Assert.False(manual.SetSOANToUnit("Yamato", anydate));
			Assert.False(manual.SetSOANToUnit("Iowa", anydate));
			Assert.Equal("CL", manual.GetCurrentCategory());
			Assert.Equal("Mogami", manual.GetCurrentShipInCategory()[0]);
		}

		[Fact]
		public void destroyemptiesthemanual() {
			RalvoNo							manual = load();

			// After Destroy there is no current category and no ship can be found by name.
			manual.Destroy();
			Assert.Equal("", manual.GetCurrentCategory());
			Assert.False(manual.SetSOANToUnit("Iowa", anydate));
		}
	}
}
