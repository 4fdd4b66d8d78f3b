/*
 * Builds an in-memory catalogue of ships from the game's data folders. A caller can then step
 * through it one category and one ship at a time, under a set of toggle filters. The constructor
 * reads country and category name maps from the two roster cfg files, then reads each unit folder
 * under data/Sea, then scans every country's roster Sea folder for service dates. It ends by
 * calling Initialize. Navigation and filter methods share two indexes, the current category and
 * the current ship in it, and each of them finishes by calling NextShipInCategory, which tests
 * candidates through CheckFilters.
 */
namespace ObleZa.SilentHunter5 {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	public class RalvoNo {
		// State Variables
		private string								installpath = "";
		/// <summary>
		/// When two units resolve to the same ship name, the later one overwrites the earlier
		/// folder and category.
		/// </summary>
		private Dictionary<string, soanstruct>		soan;										// Holds SOAN for Ship pictures and icons. Indexed by shipname. Contains seafoldername and category.
		/// <summary>
		/// Within a category, list order follows the order in which the data/Sea subfolders were
		/// returned, and a repeated ship name appears once per unit.
		/// </summary>
		private Dictionary<string, List<categoriesstruct>>	categories;								// Holds categories of Ships. Indexed by Category. I.e. For each category (Battleship, Destroyer), it holds
																										// a list of class names along with their contents (islands, superstructures, bowshape, funnels)
		private Dictionary<string, List<datesandcountriesstruct>>	datesandcountries;					// Holds a list of countries in which a class exists, and their individual dates. Indexed by shipname
		/// <summary>
		/// Filled once from categories.Keys at the end of the constructor, so position i here is
		/// the category that currentcategoryindex i refers to.
		/// </summary>
		private List<string>							availablecategories = new List<string>();		// Holds all the categories that we have. For easy cycling of the categories
		/// <summary>
		/// Wraps in both directions between 0 and the number of categories minus one.
		/// </summary>
		private int												currentcategoryindex;						// Index for availablecategories to tell us which category we are showing
		/// <summary>
		/// Set to -1 when no ship in the current category passes the filters; the getters then
		/// return nulls or an empty list.
		/// </summary>
		private int												currentshipindexincategory;					// Index for current ship that is shown
		// Filters
		private bool											rakedbowfilter;
		private bool											plumbbowfilter;
		private bool											compositefilter;
		private bool											splitfilter;
		private bool											bowfilter;
		private bool											midfilter;
		private bool											sternfilter;
		private bool											onestackfilter;
		private bool											twostackfilter;
		private bool											threestackfilter;
		/// <summary>
		/// When true, service dates are ignored; when false, a ship passes only if one of its
		/// ranges contains the date given to the navigation call.
		/// </summary>
		private bool											allunitsfilter = true;

		public RalvoNo(string installpathpassed) {
			Trace.WriteLine("RalvoNo constructor");
			installpath = installpathpassed;
			// Read information from the data\Roster\Names.cfg and data\Roster\SOANNames.cfg
			string								shipnamesfile = Path.Combine(installpath, "data", "Roster", "Names.cfg");
			// Both files are optional; without them the country and category maps stay empty and
			// raw values are used.
			string								soannamesfile = Path.Combine(installpath, "data", "Roster", "SOANNames.cfg");
			List<string>						rawcountriesfromfile = new List<string>();
			List<string>						rawcountriesfromnamesfile = new List<string>();
			List<string>						rawcategoryfromfile = new List<string>();
			List<shipstruct>					shipnamesfromfiles = new List<shipstruct>();
			Dictionary<string, string>			categoriesdictionary;
			Dictionary<string, string>			countriesdictionary;
			string[]							categorypair;
			string[]							countrypair;

			// SOANNames.cfg is read with one reader in order: [SOANCategories] is searched for
			// only after [Countries] was found, and from where the countries section ended.
			if (File.Exists(soannamesfile)) {
				FileStream					fs = File.Open(soannamesfile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				StreamReader				sr = new StreamReader(fs, Encoding.Default);

				if (sr == null) {
					Trace.WriteLine("StreamReader is null for SOANNames.cfg");
				}
				if (RALSADEXFileUtils.FindHeaderRecursive(sr, "[Countries]", ";") == true) {
					Trace.Write("Retrieving all countries and their equivalent names from SOANNames.cfg");
					rawcountriesfromfile = RALSADEXFileUtils.GetHeaderContents(sr, "[Countries_End]", ";");
					Trace.Write("# countries in SOANNames.cfg=" + rawcountriesfromfile.Count);
					// Move on to categories found in SOANNames.cfg
					if (RALSADEXFileUtils.FindHeaderRecursive(sr, "[SOANCategories]", ";") == true) {
						Trace.Write("Retrieving all categories and their equivalent names from SOANNames.cfg");
						rawcategoryfromfile = RALSADEXFileUtils.GetHeaderContents(sr, "[SOANCategories_End]", ";");
						Trace.Write("# of new categories in SOANNames.cfg=" + rawcategoryfromfile.Count);
					}
				}
				sr.Close();
			}

			if (File.Exists(shipnamesfile)) {
				FileStream				fs = File.Open(shipnamesfile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				StreamReader			sr = new StreamReader(fs, Encoding.Default);

				if (sr == null) {
					Trace.WriteLine("StreamReader is null for Names.cfg");
				}
				// Names.cfg supplies a second, fuller country list. The same file is later
				// searched again with each unit's class name as key for display names.
				if (RALSADEXFileUtils.FindHeaderRecursive(sr, "[Countries]", ";") == true) {
					// This is the full list of countries and their equivalent names. We will use this to fill in missing names from SOANNames.cfg
					Trace.Write("Retrieving all countries and their equivalent names from Names.cfg");
					rawcountriesfromnamesfile = RALSADEXFileUtils.GetHeaderContents(sr, "", ";");
					Trace.Write("# countries in Names.cfg=" + rawcountriesfromnamesfile.Count);
				}
				sr.Close();
			}

			// Create dictionaries from the above lists
			categoriesdictionary = new Dictionary<string, string>();
			countriesdictionary = new Dictionary<string, string>();
			// Entries are split at '=' and both sides trimmed. SOANNames.cfg is read first and
			// Names.cfg only fills keys still missing, so a country listed in both keeps its
			// SOANNames.cfg name.
			foreach (string countryentry in rawcountriesfromfile) {
				countrypair = countryentry.Split('=');
				countriesdictionary[countrypair[0].Trim()] = countrypair[1].Trim();
			}
			Trace.WriteLine("Adding countries from Names.cfg not found in SOANNames.cfg to database");
			foreach (string countryentry in rawcountriesfromnamesfile) {
				countrypair = countryentry.Split('=');
				if (!countriesdictionary.ContainsKey(countrypair[0].Trim())) {
					Trace.WriteLine("Adding " + countryentry + " to database");
					countriesdictionary[countrypair[0].Trim()] = countrypair[1].Trim();
				}
			}
			// Maps raw RecManualCategory values from unit cfgs to the category names used as keys
			// in categories.
			foreach (string categoryentry in rawcategoryfromfile) {
				categorypair = categoryentry.Split('=');
				categoriesdictionary[categorypair[0].Trim()] = categorypair[1].Trim();
			}

			// Read all ships and their details from all folders in our install path + \Sea
			string							seadir = Path.Combine(installpath, "data", "Sea");
			// Each subfolder is one unit. Its cfg must carry the folder's own name, such as
			// data/Sea/X/X.cfg; folders without it are skipped silently.
			string[]						seadirfolders = Directory.GetDirectories(seadir);
			foreach (string seadirfolder in seadirfolders) {
				// Find the info we need from each unit's cfg file
				string						seafolder = seadirfolder;
				// Find the last back backslash as any remaining characters are the seafoldername
				if (seafolder[seafolder.Length - 1] == Path.DirectorySeparatorChar) {
					Trace.WriteLine("RalvoNo: \\ found as last character in seafolder!");
					seafolder = seafolder.Substring(0, seafolder.Length - 1);
				}
				// Everything after the last directory separator is the folder name, which is kept
				// as the unit's seafoldername.
				string						seafoldername = seafolder.Substring(seafolder.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				string						seafoldercfg = Path.Combine(seafolder, seafoldername + ".cfg");
				if (File.Exists(seafoldercfg)) {
					// A unit without ClassName or RecManualCategory is traced and left out.
					// Islands, Superstructure, BowShape and Funnels may come back null and are
					// stored as they are.
					string					foundequivalentshipname = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "ClassName", true, ";");
					if (foundequivalentshipname != null) {
						string				foundrecmanualcategory = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "RecManualCategory", true, ";");
						string				foundislands = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "Islands", true, ";");
						string				foundsuperstructures = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "Superstructure", true, ";");
						string				foundbowshape = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "BowShape", true, ";");
						string				foundfunnels = RALSADEXFileUtils.FindEntryInFile(seafoldercfg, "Funnels", true, ";");
						if (foundrecmanualcategory != null) {
							// A category with no mapping keeps its raw value as the category name.
							if (categoriesdictionary.ContainsKey(foundrecmanualcategory)) {
								foundrecmanualcategory = categoriesdictionary[foundrecmanualcategory];
							}
							if (File.Exists(shipnamesfile)) {
								// Names.cfg is searched with the ClassName as key. When it has no
								// entry, or the file is absent, the class name itself becomes the
								// display name, so shipname and sclass can be equal.
								string			foundshipname = RALSADEXFileUtils.FindEntryInFile(shipnamesfile, foundequivalentshipname, true, ";");
								if (foundshipname != null) {
									shipnamesfromfiles.Add(new shipstruct(seafoldername, foundshipname, foundrecmanualcategory, foundislands, foundsuperstructures, foundbowshape, foundfunnels, foundequivalentshipname));
								} else {
									shipnamesfromfiles.Add(new shipstruct(seafoldername, foundequivalentshipname, foundrecmanualcategory, foundislands, foundsuperstructures, foundbowshape, foundfunnels, foundequivalentshipname));
								}
							} else {
								shipnamesfromfiles.Add(new shipstruct(seafoldername, foundequivalentshipname, foundrecmanualcategory, foundislands, foundsuperstructures, foundbowshape, foundfunnels, foundequivalentshipname));
							}
						} else {
							Trace.WriteLine(seafoldercfg + " recmanualcategory not found!");
						}
					} else {
						Trace.WriteLine(seafoldercfg + " classname not found!");
					}
				}
			}

			// Populate our dictionaries using the above shipnames list
			soan = new Dictionary<string, soanstruct>();
			categories = new Dictionary<string, List<categoriesstruct>>();
			datesandcountries = new Dictionary<string, List<datesandcountriesstruct>>();
			// Each unit record goes into all three maps, keyed by its display name; the category
			// map groups records by the mapped category.
			foreach (shipstruct shipnamesfromfile in shipnamesfromfiles) {
				// soan is indexed by shipname. We keep the seafoldername and category.
				soan[shipnamesfromfile.shipname] = new soanstruct(shipnamesfromfile.seafoldername, shipnamesfromfile.recmanualcategory);

				// categories is a dictionary keyed on the category name. Each category then contains a list of all classes in dictionary in that category
				if (!categories.ContainsKey(shipnamesfromfile.recmanualcategory)) {
					categories[shipnamesfromfile.recmanualcategory] = new List<categoriesstruct>();
				}
				if (categories.ContainsKey(shipnamesfromfile.recmanualcategory)) {
					categories[shipnamesfromfile.recmanualcategory].Add(new categoriesstruct(shipnamesfromfile.shipname, shipnamesfromfile.islands, shipnamesfromfile.superstructures, shipnamesfromfile.bowshape, shipnamesfromfile.funnels));
				}

				// A display name seen twice shares one list, so the second record's pass over the
				// roster appends its country ranges again.
				if (!datesandcountries.ContainsKey(shipnamesfromfile.shipname)) {
					// First instance of this shipname. Its list stays empty when no country has a unit of its class
					datesandcountries[shipnamesfromfile.shipname] = new List<datesandcountriesstruct>();
				}
				// Run through the unit cfgs of every country and record the countries and dates of the units whose class name matches
				string[]					countryfolders = Directory.GetDirectories(Path.Combine(installpath, "data", "Roster"));		// Contains the names of countries
				// The whole roster is rescanned for every ship record, so the work grows with the
				// number of records times the number of roster unit files.
				foreach (string countrydirfolder in countryfolders) {
					string					countryfoldername;
					string					countryfolder = countrydirfolder;

					// Find the last back backslash as any remaining characters are the country name
					if (countryfolder[countryfolder.Length - 1] == Path.DirectorySeparatorChar) {
						Trace.WriteLine("RalvoNo: \\ found as last character in country!");
						countryfolder = countryfolder.Substring(0, countryfolder.Length - 1);
					}
					countryfoldername = countryfolder.Substring(countryfolder.LastIndexOf(Path.DirectorySeparatorChar) + 1);
					// The above folder contains a Sea subfolders
					if (Directory.Exists(Path.Combine(countryfolder, "Sea"))) {
						// Every file in the country's Sea folder is read as a unit cfg, whatever
						// its extension.
						string[]			countryunitfiles = Directory.GetFiles(Path.Combine(countryfolder, "Sea"));
						foreach (string countryunitcfg in countryunitfiles) {
							string			foundclassname = RALSADEXFileUtils.FindEntryInFile(countryunitcfg, "ClassName", true, ";");
							string			foundappearancedatestring = RALSADEXFileUtils.FindEntryInFile(countryunitcfg, "AppearanceDate", true, ";");
							// Dates are read as yyyyMMdd at midnight. For example, 19410615 gives
							// year 1941 from the first four characters, then month 06 and day 15
							// from the next two pairs. Both dates are parsed for every file before
							// the class comparison.
							DateTime		foundappearancedate = new DateTime(Convert.ToInt32(foundappearancedatestring.Substring(0, 4)), Convert.ToInt32(foundappearancedatestring.Substring(4, 2)), Convert.ToInt32(foundappearancedatestring.Substring(6, 2)), 0, 0, 0, 0);
							string			founddisappearancedatestring = RALSADEXFileUtils.FindEntryInFile(countryunitcfg, "DisappearanceDate", true, ";");
							DateTime		founddisappearancedate = new DateTime(Convert.ToInt32(founddisappearancedatestring.Substring(0, 4)), Convert.ToInt32(founddisappearancedatestring.Substring(4, 2)), Convert.ToInt32(founddisappearancedatestring.Substring(6, 2)), 0, 0, 0, 0);
							// Matching uses the raw ClassName kept in sclass, not the display name
							// that keys the dictionaries.
							if (shipnamesfromfile.sclass == foundclassname) {
								// This is the same class as our current ship name, now go through any countries our current class is used by and add all appearance/disappearance dates that the class is used including their real country names
								if (datesandcountries.ContainsKey(shipnamesfromfile.shipname)) {
									string realactivecountryname = countryfoldername;
									// The roster folder name is translated through the country
									// map; an unmapped folder keeps its folder name as the real
									// name.
									if (countriesdictionary.ContainsKey(countryfoldername)) {
										realactivecountryname = countriesdictionary[countryfoldername];
									}
									datesandcountries[shipnamesfromfile.shipname].Add(new datesandcountriesstruct(countryfoldername, realactivecountryname, foundappearancedate, founddisappearancedate));
									// Leaves this country's file loop at the first match, so
									// further units of the same class in that country add no
									// ranges.
									break;
								}
							}
						}
					}
				}
			}

			// Additionally iterate through the categories keys and also add them to our list of categories for easy cycling
			foreach (string category in categories.Keys) {
				// No category is added after this point, so availablecategories and
				// categories.Keys keep the same count, and both are used as the wrap limit.
				availablecategories.Add(category);
			}

			// Both trace dumps sit in their own try blocks, so an exception while building the log
			// text is traced and leaves the loaded data in place.
			try {
				string					displaycategories = "SOAN categories and contents:\n\n";
				foreach (string displaycategory in categories.Keys) {
					displaycategories += "\t" + displaycategory + ":\n";
					foreach (categoriesstruct displaytheclass in categories[displaycategory]) {
						displaycategories += "\t\tClassName=" + displaytheclass.classname + "\tIslands=" + displaytheclass.islands + "\tSuperStructures=" + displaytheclass.superstructures + "\tBowShape=" + displaytheclass.bowshape + "\tFunnels=" + displaytheclass.funnels + "\n";
					}
				}
				Trace.Write(displaycategories);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while displaying SOAN categories and contents\r\n" +
								"Exception is " + exc.Message);
			}
			try {
				string					displaycountries = "\r\nSOAN ships by country:\n\n";
				foreach (shipstruct displaytheclass in shipnamesfromfiles) {
					displaycountries += "\tSeaFolderName=" + displaytheclass.seafoldername + "\tShipName=" + displaytheclass.shipname + "\tRecManualCategory=" + displaytheclass.recmanualcategory + "\tIslands=" + displaytheclass.islands + "\tSuperStructures=" + displaytheclass.superstructures + "\tBowShape=" + displaytheclass.bowshape + "\tFunnels=" + displaytheclass.funnels + "\tClass=" + displaytheclass.sclass + ":\n";
					// Looks up by shipname, which always has a list because one was created for
					// every record above.
					foreach (datesandcountriesstruct displaycountry in datesandcountries[displaytheclass.shipname]) {
						displaycountries += "\t\tCountry=" + displaycountry.countryname + "\tAD=" + displaycountry.startdate + "\tDD=" + displaycountry.enddate + "\n";
					}
				}
				Trace.Write(displaycountries);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while displaying SOAN ships by country\r\n" +
								"Exception is " + exc.Message);
			}

			// new DateTime() is DateTime.MinValue. Initialize sets allunitsfilter to true, so that
			// date is not compared during this first search.
			Initialize(new DateTime());
		}

		/// <summary>
		/// Resets every filter to show all units and selects the first category with its first ship
		/// that passes. With no categories loaded, the indexing throws and is only traced, leaving
		/// the indexes at 0.
		/// </summary>
		public void Initialize(DateTime cgdt) {
			try {
				string					firstcategory;

				Trace.WriteLine("RalvoNo Initialize");
				currentcategoryindex = 0;
				currentshipindexincategory = 0;
				// Initialize the filters to show everything from every date
				rakedbowfilter = false;
				plumbbowfilter = false;
				compositefilter = false;
				splitfilter = false;
				bowfilter = false;
				midfilter = false;
				sternfilter = false;
				onestackfilter = false;
				twostackfilter = false;
				threestackfilter = false;
				allunitsfilter = true;

				// Reset our currentship indexes
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					firstcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[firstcategory].Count - 1;
				}

				// The result is discarded; the chosen ship is read back later through
				// GetCurrentShipInCategory.
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while initializing SOAN\r\n" +
				                "Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Empties all four collections without resetting the indexes. Afterwards, methods that
		/// index the current category throw inside their try blocks and return their error values.
		/// </summary>
		public void Destroy() {
			availablecategories.Clear();
			soan.Clear();
			categories.Clear();
			datesandcountries.Clear();
		}

		public bool GetAllUnitsFilter() {
			return allunitsfilter;
		}

		/// <summary>
		/// Returns an empty string when the index is out of range, as when no categories were
		/// loaded.
		/// </summary>
		public string GetCurrentCategory() {
			try {
				return availablecategories[currentcategoryindex];
			} catch (Exception exc) {
				Trace.WriteLine("Exception while retreiving current category. Current category index is " + currentcategoryindex + "\r\n" +
				                "Exception is " + exc.Message);
				return "";
			}
		}

		/// <summary>
		/// Returns two items: the current entry's name and its sea folder name. Both are null when
		/// the ship index is -1, and the whole result is null on an exception. It reads state only
		/// and does not re-apply the filters.
		/// </summary>
		public List<string> GetCurrentShipInCategory() {
			try {
				if (currentshipindexincategory == -1) {
					List<string>	returnvalues = new List<string>();
					returnvalues.Add(null);
					returnvalues.Add(null);
					return returnvalues;
				} else {
					string					currentcategory = availablecategories[currentcategoryindex];
					// The classname field holds the display ship name, which is also the key into
					// soan.
					string					currentship = categories[currentcategory][currentshipindexincategory].classname;
					List<string>			returnvalues = new List<string>();
					returnvalues.Add(currentship);
					returnvalues.Add(soan[currentship].seafoldername);
					return returnvalues;
				}
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while retreiving current ship in category\r\n" +
								"Exception is " + exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Returns the stored list from datesandcountries itself, so changes made by the caller
		/// alter the catalogue. It returns a new empty list when no ship is shown, and null on an
		/// exception.
		/// </summary>
		public List<datesandcountriesstruct> GetCurrentShipCountriesADDD() {
			try {
				if (currentshipindexincategory == -1) {
					return new List<datesandcountriesstruct>();
				} else {
					string			currentcategory = availablecategories[currentcategoryindex];
					string			currentship = categories[currentcategory][currentshipindexincategory].classname;
					return datesandcountries[currentship];
				}
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while retreiving current ship's countries and dates\r\n" +
				                "Exception is " + exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Moves to the following category, wrapping from the last to the first, and shows its
		/// first ship that passes the filters, searching from ship 0. Returns the category name
		/// even when no ship passes, leaving the ship index at -1; returns an empty string on an
		/// exception.
		/// </summary>
		public string NextCategory(DateTime cgdt) {
			try {
				string		currentcategory;

				currentcategoryindex++;
				if (currentcategoryindex >= categories.Keys.Count) {
					currentcategoryindex = 0;
				}

				// First, lets adjust the above to the current filter
				currentshipindexincategory = 0;
				currentcategory = availablecategories[currentcategoryindex];
				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				// Worked case: with 3 ships, index 0 becomes -1 and then 2, so the search's first
				// step wraps to 0 and checks 0, 1 and 2 in that order.
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
				return currentcategory;
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while setting next category\r\n" +
								"Exception is " + exc.Message);
				return "";
			}
		}

		/// <summary>
		/// Mirrors NextCategory but moves to the previous category, wrapping from the first to the
		/// last. Within the new category the ship search still runs forward from ship 0.
		/// </summary>
		public string PreviousCategory(DateTime cgdt) {
			try {
				string		currentcategory;

				currentcategoryindex--;
				if (currentcategoryindex < 0) {
					currentcategoryindex = categories.Keys.Count - 1;
				}

				// First, lets adjust the above to the current filter
				currentshipindexincategory = 0;
				currentcategory = availablecategories[currentcategoryindex];
				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
				return currentcategory;
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while setting previous category\r\n" +
								"Exception is " + exc.Message);
				return "";
			}
		}

		/// <summary>
		/// Returns the ship name and sea folder of the next ship that passes CheckFilters. If none
		/// passes, the index becomes -1 and two nulls are returned; an exception returns null. A
		/// starting index of -1 is treated as 0, so the search then begins at ship 1.
		/// </summary>
		public List<string> NextShipInCategory(DateTime cgdt) {
			try {
				string		currentcategory = availablecategories[currentcategoryindex];

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 0;
				}
				// The loop runs once for every ship of the category. It moves forward one ship at
				// a time, wrapping past the end, so from start s it checks s+1, s+2 and onward to
				// s itself, each once: the start ship comes last. This is why callers step the
				// index back by one first: the ship they want re-tested comes up first.
				for (int count = 0; count < categories[currentcategory].Count; count++) {
					currentshipindexincategory++;
					if (currentshipindexincategory >= categories[currentcategory].Count) {
						currentshipindexincategory = 0;
					}
					string				currentship = categories[currentcategory][currentshipindexincategory].classname;
					string				currentbowshape = categories[currentcategory][currentshipindexincategory].bowshape;
					string				currentsuperstructures = categories[currentcategory][currentshipindexincategory].superstructures;
					string				currentislands = categories[currentcategory][currentshipindexincategory].islands;
					string				currentfunnels = categories[currentcategory][currentshipindexincategory].funnels;
					List<string>		filterresults = CheckFilters(currentship, currentbowshape, currentsuperstructures, currentislands, currentfunnels, datesandcountries[currentship], cgdt);
					// CheckFilters gives two non-null items only when every filter group passed.
					if (filterresults[0] != null && filterresults[1] != null) {
						return filterresults;
					}
				}
				// Marks the category as having no visible ship; the getters and the filter setters
				// test for this value.
				currentshipindexincategory = -1;
				List<string>			returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while setting next ship in category\r\n" +
								"Exception is " + exc.Message);

				return null;
			}
		}

		/// <summary>
		/// Starting from -1, the index is treated as 0, so the first ship checked is the last one
		/// in the category. The results and failure values match NextShipInCategory.
		/// </summary>
		public List<string> PreviousShipInCategory(DateTime cgdt) {
			try {
				string		currentcategory = availablecategories[currentcategoryindex];

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 0;
				}
				// Mirror of the forward search. The index steps backward with wraparound, so from
				// start s it checks s-1, s-2 and onward to s itself, the start ship last.
				for (int count = 0; count < categories[currentcategory].Count; count++) {
					currentshipindexincategory--;
					if (currentshipindexincategory < 0) {
						currentshipindexincategory = categories[currentcategory].Count - 1;
					}
					string				currentship = categories[currentcategory][currentshipindexincategory].classname;
					string				currentbowshape = categories[currentcategory][currentshipindexincategory].bowshape;
					string				currentsuperstructures = categories[currentcategory][currentshipindexincategory].superstructures;
					string				currentislands = categories[currentcategory][currentshipindexincategory].islands;
					string				currentfunnels = categories[currentcategory][currentshipindexincategory].funnels;
					List<string>		filterresults = CheckFilters(currentship, currentbowshape, currentsuperstructures, currentislands, currentfunnels, datesandcountries[currentship], cgdt);
					if (filterresults[0] != null && filterresults[1] != null) {
						return filterresults;
					}
				}
				currentshipindexincategory = -1;
				List<string>			returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			} catch (Exception exc) {
				Trace.WriteLine("SOAN: Exception while setting previous ship in category\r\n" +
								"Exception is " + exc.Message);

				return null;
			}
		}

		/// <summary>
		/// Tests one ship against the five filter groups and returns its name and sea folder when
		/// all pass, else two nulls. Groups combine with AND; within a group the set filters
		/// combine with OR. An exception in any group is traced and gives two nulls, the same as a
		/// failed test.
		/// </summary>
		public List<string> CheckFilters(string shipname, string bowshape, string superstructure, string island, string funnels, List<datesandcountriesstruct> dates, DateTime cgdt) {
			// bowshape
			bool					bowshapevalue = false;
			try {
				// Only the exact strings Raked and Plumb match; with a bow filter set, a null or
				// differently spelled shape fails.
				if (rakedbowfilter || plumbbowfilter) {
					if (rakedbowfilter && bowshape == "Raked") {
						bowshapevalue = true;
					}
					if (plumbbowfilter && bowshape == "Plumb") {
						bowshapevalue = true;
					}
				} else {
					bowshapevalue = true;
				}
			} catch (Exception exc) {
				Trace.WriteLine("Exception while checking bow filter for " + shipname + "\r\n" +
								"Exception is " + exc.Message);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}

			// superstructures
			bool					superstructurevalue = false;
			try {
				if (compositefilter || splitfilter) {
					// As with bow shape, only the exact strings Composite and Split match a set
					// superstructure filter.
					if (compositefilter && superstructure == "Composite") {
						superstructurevalue = true;
					}
					if (splitfilter && superstructure == "Split") {
						superstructurevalue = true;
					}
				} else {
					superstructurevalue = true;
				}
			} catch (Exception exc) {
				Trace.WriteLine("Exception while checking superstructure filter for " + shipname + "\r\n" +
								"Exception is " + exc.Message);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}

			// islands
			bool					islandsvalue = false;
			try {
				if (bowfilter || midfilter || sternfilter) {
					// Each character of the islands string is one position: '1' bow, '2' mid, '3'
					// stern; other characters are ignored. For example, "13" fails with only mid
					// set but passes with stern set. A null or None value fails whenever any
					// island filter is set.
					if (island != null && island != "None") {
						for (int i = 0; i < island.Length; i++) {
							if (island[i] == '1') {
								if (bowfilter) {
									islandsvalue = true;
									break;
								}
							} else if (island[i] == '2') {
								if (midfilter) {
									islandsvalue = true;
									break;
								}
							} else if (island[i] == '3') {
								if (sternfilter) {
									islandsvalue = true;
									break;
								}
							}
						}
					}
				} else {
					islandsvalue = true;
				}
			} catch (Exception exc) {
				Trace.WriteLine("Exception while checking island filter for " + shipname + "\r\n" +
								"Exception is " + exc.Message);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}

			// funnels
			bool					funnelsvalue = false;
			try {
				if (onestackfilter || twostackfilter || threestackfilter) {
					if (funnels != null && funnels != "None") {
						// Only the first character is read as the count, so "2..." gives 2, and
						// the three-stack filter also accepts 4 or more. A value whose first
						// character is not a digit throws, and the catch turns that into a failed
						// test.
						int					numfunnels = Convert.ToInt32(funnels.Substring(0, 1));
						if (onestackfilter && numfunnels == 1) {
							funnelsvalue = true;
						}
						if (twostackfilter && numfunnels == 2) {
							funnelsvalue = true;
						}
						if (threestackfilter && numfunnels >= 3) {
							funnelsvalue = true;
						}
					}
				} else {
					funnelsvalue = true;
				}
			} catch (Exception exc) {
				Trace.WriteLine("Exception while checking funnels filter for " + shipname + "\r\n" +
								"Exception is " + exc.Message);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}

			// service dates
			bool					datesvalue = false;
			try {
				if (allunitsfilter) {
					datesvalue = true;
				} else {
					foreach (datesandcountriesstruct currentindate in dates) {
						// In service means start <= date < end for any one country's range. A
						// range ending on 1942-01-01 fails on that day but passes on the day
						// before. An empty date list fails.
						if (currentindate.startdate <= cgdt && currentindate.enddate > cgdt) {
							datesvalue = true;
							break;
						}
					}
				}
			} catch (Exception exc) {
				Trace.WriteLine("Exception while checking service filter for " + shipname + "\r\n" +
								"Exception is " + exc.Message);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}

			// Check if this one matches all filters
			if (bowshapevalue && superstructurevalue && islandsvalue && funnelsvalue && datesvalue) {
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(shipname);
				// The sea folder comes from soan, keyed by the same display name that the category
				// entries hold.
				returnvalues.Add(soan[shipname].seafoldername);
				return returnvalues;
			} else {
				Trace.WriteLine("SOAN: " + shipname + " did not pass filter test");
				Trace.WriteLine("BowFilter=" + bowshapevalue + "\tSuperStructureFilter=" + superstructurevalue + "\tIslandsFilter=" + islandsvalue + "\tFunnelsFilter=" + funnelsvalue + "\tServiceFilter=" + datesvalue);
				List<string>		returnvalues = new List<string>();
				returnvalues.Add(null);
				returnvalues.Add(null);
				return returnvalues;
			}
		}

		/// <summary>
		/// "raked" and "plumb" toggle their own filter and "clear" resets both. Any other text
		/// returns at once without refreshing the shown ship.
		/// </summary>
		public void SetBowShapeFilter(string filter, DateTime cgdt) {
			try {
				if (filter == "raked") {
					rakedbowfilter = !rakedbowfilter;
				} else if (filter == "plumb") {
					plumbbowfilter = !plumbbowfilter;
				} else if (filter == "clear") {
					rakedbowfilter = false;
					plumbbowfilter = false;
				} else {
					return;
				}

				// The index is stepped back one so the refresh re-tests the current ship first and
				// keeps it if it still passes. For example, 2 becomes 1 and the search checks 2
				// first; 0 becomes -1, wraps to the last ship, and the search checks 0 first. From
				// -1 the index goes to 1 and then 0, so ship 1 is checked first.
				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string				currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting bowshape filter to " + filter + "\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Same toggle-and-refresh pattern as SetBowShapeFilter, for "composite", "split" and
		/// "clear".
		/// </summary>
		public void SetSuperstructureFilter(string filter, DateTime cgdt) {
			try {
				if (filter == "composite") {
					compositefilter = !compositefilter;
				} else if (filter == "split") {
					splitfilter = !splitfilter;
				} else if (filter == "clear") {
					compositefilter = false;
					splitfilter = false;
				} else {
					return;
				}

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string			currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting superstructure filter to " + filter + "\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Same toggle-and-refresh pattern, for "bow", "mid", "stern" and "clear"; the three flags
		/// are read against the digits of the islands string.
		/// </summary>
		public void SetIslandFilter(string filter, DateTime cgdt) {
			try {
				if (filter == "bow") {
					bowfilter = !bowfilter;
				} else if (filter == "mid") {
					midfilter = !midfilter;
				} else if (filter == "stern") {
					sternfilter = !sternfilter;
				} else if (filter == "clear") {
					bowfilter = false;
					midfilter = false;
					sternfilter = false;
				} else {
					return;
				}

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string			currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting islands filter to " + filter + "\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Same toggle-and-refresh pattern, for "one", "two", "three" and "clear".
		/// </summary>
		public void SetFunnelsFilter(string filter, DateTime cgdt) {
			try {
				if (filter == "one") {
					onestackfilter = !onestackfilter;
				} else if (filter == "two") {
					twostackfilter = !twostackfilter;
				} else if (filter == "three") {
					threestackfilter = !threestackfilter;
				} else if (filter == "clear") {
					onestackfilter = false;
					twostackfilter = false;
					threestackfilter = false;
				} else {
					return;
				}

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string		currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting funnels filter to " + filter + "\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Unlike the per-group "clear" options, this also resets the service filter to all units.
		/// It then refreshes the shown ship the same way.
		/// </summary>
		public void ClearAllFilters(DateTime cgdt) {
			try {
				rakedbowfilter = false;
				plumbbowfilter = false;
				compositefilter = false;
				splitfilter = false;
				bowfilter = false;
				midfilter = false;
				sternfilter = false;
				onestackfilter = false;
				twostackfilter = false;
				threestackfilter = false;
				allunitsfilter = true;

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string		currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while clearing all filters\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// "all" ignores dates, while "inservice" makes CheckFilters compare each country range
		/// with cgdt. Other text returns without refreshing. The chosen value is set, not toggled.
		/// </summary>
		public void SetServiceFilter(string filter, DateTime cgdt) {
			try {
				if (filter == "all") {
					allunitsfilter = true;
				} else if (filter == "inservice") {
					allunitsfilter = false;
				} else {
					return;
				}

				if (currentshipindexincategory == -1) {
					currentshipindexincategory = 1;
				}
				currentshipindexincategory--;
				if (currentshipindexincategory < 0) {
					string		currentcategory = availablecategories[currentcategoryindex];
					currentshipindexincategory = categories[currentcategory].Count - 1;
				}
				NextShipInCategory(cgdt);
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting service filter to " + filter + "\r\n" +
								"Exception is " + exc.Message);
			}
		}

		/// <summary>
		/// Finds the first entry, in category order and then list order, whose name equals unitname
		/// and which passes the current filters, and makes it current. Filters are evaluated on
		/// every entry before the name comparison, so a matching unit that is filtered out gives
		/// false. Unlike the navigation methods, it sets both indexes directly without calling
		/// NextShipInCategory.
		/// </summary>
		public bool SetSOANToUnit(string unitname, DateTime cgdt) {
			try {
				// Run through our category dictionary checking for the entered unit
				for (int categoryindex = 0; categoryindex < availablecategories.Count; categoryindex++) {
					for (int shipindex = 0; shipindex < categories[availablecategories[categoryindex]].Count; shipindex++) {
						string				currentcategory = availablecategories[categoryindex];
						categoriesstruct	displaytheclass = categories[currentcategory][shipindex];
						string				currentship = displaytheclass.classname;
						string				currentbowshape = displaytheclass.bowshape;
						string				currentsuperstructures = displaytheclass.superstructures;
						string				currentislands = displaytheclass.islands;
						string				currentfunnels = displaytheclass.funnels;
						List<string>		filterresults = CheckFilters(currentship, currentbowshape, currentsuperstructures, currentislands, currentfunnels, datesandcountries[currentship], cgdt);
						if (filterresults[0] != null && filterresults[1] != null && currentship == unitname) {
							Trace.WriteLine("Setting SOAN to " + unitname);
							currentcategoryindex = categoryindex;
							currentshipindexincategory = shipindex;
							return true;
						}
					}
				}
				Trace.WriteLine(unitname + " was not found in SOAN's database");
				return false;
			} catch (Exception exc) {
				Trace.WriteLine("Exception while setting SOAN to unit " + unitname + "\r\n" +
				                "Exception is " + exc.Message);
				return false;
			}
		}

		/// <summary>
		/// Per-unit record collected from data/Sea. shipname is the display name from Names.cfg or
		/// the class name; sclass keeps the raw ClassName used to match roster unit files.
		/// </summary>
		private struct shipstruct {
			public string	seafoldername;
			public string	shipname;
			public string	recmanualcategory;
			public string	islands;
			public string	superstructures;
			public string	bowshape;
			public string	funnels;
			public string	sclass;

			public shipstruct(string sfn, string sn, string rmc, string iss, string sups, string bs, string fnls, string sc) {
				seafoldername = sfn;
				shipname = sn;
				recmanualcategory = rmc;
				islands = iss;
				superstructures = sups;
				bowshape = bs;
				funnels = fnls;
				sclass = sc;
			}
		}

		/// <summary>
		/// recmanualcategory here is the category after translation through the SOANNames.cfg
		/// category map.
		/// </summary>
		private struct soanstruct {
			public string	seafoldername;
			public string	recmanualcategory;

			public soanstruct(string sfn, string rmc) {
				seafoldername = sfn;
				recmanualcategory = rmc;
			}
		}

		/// <summary>
		/// classname receives the display ship name, which is also the key into soan and
		/// datesandcountries.
		/// </summary>
		private struct categoriesstruct {
			public string	classname;
			public string	islands;
			public string	superstructures;
			public string	bowshape;
			public string	funnels;

			public categoriesstruct(string cn, string iss, string sups, string bs, string fnls) {
				classname = cn;
				islands = iss;
				superstructures = sups;
				bowshape = bs;
				funnels = fnls;
			}
		}

		/// <summary>
		/// Public because GetCurrentShipCountriesADDD returns it. countryname is the roster folder
		/// name, and realcountryname is the mapped name, or the folder name when no mapping exists.
		/// </summary>
		public struct datesandcountriesstruct {
			public string	countryname;
			public string	realcountryname;
			public DateTime	startdate;
			public DateTime	enddate;

			public datesandcountriesstruct(string cn, string rcn, DateTime sd, DateTime ed) {
				countryname = cn;
				realcountryname = rcn;
				startdate = sd;
				enddate = ed;
			}
		}
	}
}
