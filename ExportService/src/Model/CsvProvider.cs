/*
 * Buffers the key values handed to AddOrUpdateKeyvalue in memory and writes them to a CSV file.
 * The other AddOrUpdate methods ignore their input. Begin chooses the list separator and writes
 * the header row. Final then appends one row per configured location, or one row per location per
 * day in historical mode. Begin should run first, because until then the separator stays ",".
 */
using ExportService.Contract;
using ExportService.Core;
using ExportService.Data;
using ExportService.Resource;
using ExportService.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace ExportService.Model
{
	public class CsvProvider : ISourceProvider
	{
		string filename;
		string outputPath;
		Configuration mConfig;
		/// <summary>
		/// When true and the file already exists, Begin appends and writes no header; when false,
		/// Begin truncates the file.
		/// </summary>
		bool isAppendFile = true;
		string listSeparator = ",";
		string customListSeparator = string.Empty;

		/// <summary>
		/// Grows with each AddOrUpdateKeyvalue call and is never cleared here, so every call made
		/// so far feeds Final.
		/// </summary>
		List<KeyValueData> mKeyvalues = new List<KeyValueData>();
		/// <summary>
		/// When non-empty, used instead of the configured locations to look up farm, house and
		/// section names.
		/// </summary>
		public List<LocationData> AllLocations { get; set; } = new List<LocationData>();


		public CsvProvider(Configuration config, string customSeparator = "")
		{
			mConfig = config;

			isAppendFile = config.CsvFileOutputOption == CsvOutputOption.Append;
			filename = MiscHelper.GetFilename(config);
			outputPath = config.CsvDestinationPath;
			customListSeparator = customSeparator;
		}

		#region ISourceProvider

		public bool Begin()
		{
			// If the current UI culture's separator can't be read, the default "," is kept.
			if (string.IsNullOrWhiteSpace(customListSeparator))
			{
				try
				{
					listSeparator = Thread.CurrentThread.CurrentUICulture.TextInfo.ListSeparator;
				}
				catch
				{
					LoggerService.Instance.Warn("Failed to get list separator from current UI culture. Reverting to default list separator ','.");
				}
			}
			else
			{
				listSeparator = customListSeparator;
			}

			// Checked before the writer opens, because StreamWriter creates the file.
			var isFileExisting = File.Exists(filename);
			using (var sw = new StreamWriter(filename, isAppendFile))
			{
				// Passing true always selects the Date column label and the four leading columns.
				createHeader(sw, isFileExisting, true);
			}
			return true;
		}

		public ErrorCode AddOrUpdateApplication(IEnumerable<ApplicationData> applications)
		{
			return ErrorCode.OK;
		}

		public ErrorCode AddOrUpdateBatch(IEnumerable<BatchData> batches)
		{
			return ErrorCode.OK;
		}

		public ErrorCode AddOrUpdateKeyinfo(IEnumerable<KeyInfoData> keyinfos)
		{
			return ErrorCode.OK;
		}

		public ErrorCode AddOrUpdateKeyvalue(IEnumerable<KeyValueData> keyvalues)
		{
			mKeyvalues.AddRange(keyvalues);
			return ErrorCode.OK;
		}

		public ErrorCode AddOrUpdateLocation(IEnumerable<LocationData> locations)
		{
			return ErrorCode.OK;
		}

		public ErrorCode Validate()
		{
			// Both the destination path and the directory of the computed filename must exist; the
			// file itself need not.
			if (string.IsNullOrWhiteSpace(outputPath))
			{
				return ErrorCode.InvalidDestinationPath;
			}

			FileInfo fi = new FileInfo(filename);
			if (!fi.Directory.Exists)
			{
				return ErrorCode.InvalidDestinationPath;
			}

			return ErrorCode.OK;
		}

		/// <summary>
		/// Returns false if any exception occurs; it is logged, and rows written before it stay in
		/// the file.
		/// </summary>
		public bool Final(bool isHistorical = false, DateTimeOffset fromdate = default(DateTimeOffset), DateTimeOffset todate = default(DateTimeOffset))
		{
			bool success = false;
			try
			{
				var isFileExisting = File.Exists(filename);
				// Always appends, since Begin has already truncated or headed the file.
				using (var sw = new StreamWriter(filename, true))
				{
					if (isHistorical)
					{
						// Steps one day at a time, inclusive. For example, todate two days after
						// fromdate at the same time of day gives three passes.
						for (DateTimeOffset dt = fromdate; dt <= todate; dt += new TimeSpan(1, 0, 0, 0))
						{
							SaveToCsv(sw, isFileExisting, dt, isHistorical);
						}
						success = true;
					}
					else
					{
						// DateTime.Now converts to a DateTimeOffset with the local offset.
						// SaveToCsv uses it only when no key values exist.
						SaveToCsv(sw, isFileExisting, DateTime.Now, false);
						success = true;
					}
				}
			}
			catch (Exception ex)
			{
				LoggerService.Instance.Error(string.Format("{0}", ex.Message), ex);
			}
			return success;
		}

		/// <summary>
		/// Builds a name such as "farm-house-section-pen". The farm id is the LocationId up to its
		/// first '.' (or, failing that, '/'). For example, "F1.H2.S3" gives farmId "F1" and
		/// separator '.'. A house matches when its id plus that separator prefixes the current id.
		/// Unmatched parts become empty segments. With no separator, or an unlisted type, name is
		/// left as passed in.
		/// </summary>
		private void getDetailedLocationName(LocationData currentLocation, IEnumerable<LocationData> locationList, ref string name)
		{

			if (currentLocation.Type.ToLowerInvariant() == "farm")
			{
				name = currentLocation.Name;
				return;
			}
			string farmId = null;
			var firstDotPos = currentLocation.LocationId.IndexOf('.');
			var firstSlashPos = currentLocation.LocationId.IndexOf('/');
			if (firstDotPos >= 0)
			{
				farmId = currentLocation.LocationId.Substring(0, firstDotPos);
			}
			else if (firstSlashPos >= 0)
			{
				farmId = currentLocation.LocationId.Substring(0, firstSlashPos);
			}
			else
			{
				LoggerService.Instance.Warn($"Cannot find location id ({currentLocation.Name}) from text = {currentLocation.LocationId}");
				return;
			}
			var farmName = locationList.FirstOrDefault(x => x.LocationId == farmId)?.Name;
			var separator = currentLocation.LocationId[farmId.Length];


			switch (currentLocation.Type.ToLowerInvariant())
			{
				case "house":
					name = farmName + "-" + currentLocation.Name;
					break;
				case "section":
				case "climatezone":
					var houseName = locationList.FirstOrDefault(x => x.Type.ToLowerInvariant() == "house" && currentLocation.LocationId.StartsWith(x.LocationId + separator))?.Name;
					name = farmName + "-" + houseName + "-" + currentLocation.Name;
					break;
				case "pen":
					// SingleOrDefault throws on more than one match; Final's catch handles it.
					var hName = locationList.SingleOrDefault(x => x.Type.ToLowerInvariant() == "house" && currentLocation.LocationId.StartsWith(x.LocationId + separator))?.Name;
					var sName = locationList.SingleOrDefault(x => x.Type.ToLowerInvariant() == "section" && currentLocation.LocationId.StartsWith(x.LocationId + separator))?.Name;
					name = farmName + "-" + hName + "-" + sName + "-" + currentLocation.Name;
					break;
				default:
					break;

			}
		}

		private void createHeader(StreamWriter sw, bool isFileExist, bool isHistorical)
		{
			// An existing file in append mode already has its header.
			if (isAppendFile && isFileExist)
			{
				return;
			}

			string header = null;
			var dtColumn = !isHistorical ? Strings.WriteLog_CSV_DateTime : Strings.WriteLog_CSV_Date;
			var idColumn = Strings.WriteLog_CSV_LocationID;
			var descColumn = Strings.WriteLog_CSV_LocationDesc;
			var timeZoneColumn = Strings.WriteLog_CSV_Timezone;
			if (!isHistorical)
			{
				if (isAppendFile)
				{
					header = $"\"{dtColumn}\"{listSeparator}\"{timeZoneColumn}\"{listSeparator}\"{idColumn}\"{listSeparator}\"{descColumn}\"";
				}
				else
				{
					// Overwrite-mode live output labels only ID and description.
					header = $"\"{idColumn}\"{listSeparator}\"{descColumn}\"";
				}
			}
			else
			{
				header = $"\"{dtColumn}\"{listSeparator}\"{timeZoneColumn}\"{listSeparator}\"{idColumn}\"{listSeparator}\"{descColumn}\"";
			}

			// Key value columns follow CsvKeyValues order, which SaveToCsv repeats for each row.
			foreach (var kvInfo in mConfig.CsvKeyValues)
			{
				header += listSeparator + "\"" + kvInfo.Name + "\"";
			}
			sw.WriteLine(header);
		}


		void SaveToCsv(StreamWriter sw, bool isFileExist, DateTimeOffset historicalDate, bool isHistorical)
		{
			// Start to write body ==========================
			var allLocations = mConfig.CsvFarmLocation;
			// No rows are written, and Final still reports success.
			if (allLocations == null)
			{
				LoggerService.Instance.Error("No output location found.");
				return;
			}

			LoggerService.Instance.Debug("-- Starts generate CSV --");
			foreach (var location in allLocations)
			{

				var desc = "Unknown location";
			
				var currentLocation = new LocationData { LocationId = location.Id, Name = location.Name, Type = location.Type.ToString() };
				// A pen's description needs its house and section, so the full list is passed
				// rather than only the current location.
				var allLoc = AllLocations?.Count > 0 ? AllLocations : allLocations.Select(x => new LocationData { LocationId = x.Id, Name = x.Name, Type = x.Type.ToString() });
				getDetailedLocationName(currentLocation, allLoc, ref desc);

				// Row for specific location ==========================
				// get location data (ID and description)
				// get all key value info of current location

				string commonRow = null;
				string dateTime = null;
				string timeZone = null;


				if (!isHistorical)
				{
					// Takes the newest timestamp across all buffered key values, not just this
					// location's.
					DateTimeOffset latest = mKeyvalues.Count > 0 ? mKeyvalues.Max(x => x.TimeStamp) : historicalDate;
					dateTime = latest.ToString("yyyy-MM-dd HH\\:mm\\:ss");
					timeZone = latest.ToString("zzz");
				}
				else
				{
					dateTime = historicalDate.ToString("yyyy-MM-dd HH\\:mm\\:ss");
					// The offset comes from the first buffered key value, or the loop date when
					// there are none.
					timeZone = (mKeyvalues.FirstOrDefault()?.TimeStamp ?? historicalDate).ToString("zzz");
				}
				// Embedded quotes are doubled, CSV style, so a description containing '"' stays
				// one field.
				commonRow = $"\"{dateTime}\"{listSeparator}\"{timeZone}\"{listSeparator}\"{location.Id}\"{listSeparator}\"{desc.Replace("\"", "\"\"")}\"";
				var kvRow = new StringBuilder();
				foreach (var kvInfo in mConfig.CsvKeyValues)
				{
					// Takes the newest value for this location, category and name; historical mode
					// also requires the same calendar date as the loop day.
					var keyvalue = mKeyvalues
						.Where(x => x.LocationId == location.Id && x.Category == kvInfo.Category && x.Name == kvInfo.Name && (!isHistorical || x.TimeStamp.Date == historicalDate.Date))
						.OrderByDescending(y => y.TimeStamp)
						.FirstOrDefault();
					if (keyvalue != null && !string.IsNullOrEmpty(keyvalue.Value))
					{
						kvRow.Append(listSeparator);
						kvRow.Append("\""); 
						kvRow.Append(keyvalue.Value.Replace("\"", "\"\""));
						kvRow.Append("\"");
					}
					else
					{
						// A missing or empty value still adds an empty quoted field, so columns
						// stay aligned with the header.
						kvRow.Append(listSeparator);
						kvRow.Append("\"\"");
					}

				}

				//Do not export unknown locations
				if (location.Type == LocationType.Unknown && !kvRow.ToString().Any(char.IsLetterOrDigit)) continue;

				// Unknown-type locations reach this line only if at least one value contains a
				// letter or digit.
				sw.WriteLine($"{commonRow}{kvRow.ToString()}");
			}
			// End of each location of the current farm =============
			LoggerService.Instance.Debug("-- Generate CSV completed --");
		}
		#endregion
	}
}
