/*
 * Keeps the game's Steam Workshop content in a local folder and turns its .ini and image files
 * into loaded knight and sprite entries. LoadAll reads every pack folder into two static lists,
 * drops duplicates, registers the Steam callbacks once, and can first resync folders named "_<id>"
 * with the user's subscribed items. Uploading is a chain of steps: Try_Upload_Workshop_Pack stores
 * the pack's folder, name and result delegates in static fields. OnCreateItemResult then copies
 * the pack into a "_<id>" folder and submits it, and OnSubmitItemUpdateResult reports the outcome.
 * Creation helpers build single-object folders and packs from files at the top level of the
 * workshop folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Steamworks;

public static class Workshop
{
	#region Vars
	//Main data
	public static string WORKSHOP_LOC = Application.dataPath + "/Workshop/";

	//The game's Steam app id
	private static readonly AppId_t STEAM_APP_ID = new AppId_t(0);

	//Lists
	public static List<Workshop_Knight> workshopKnights = new List<Workshop_Knight>();
	public static List<Workshop_IndividualSprite> workshopIndividualSprites = new List<Workshop_IndividualSprite>();

	//Steamworks SDK stuff
	private static UGCQueryHandle_t m_UGCQueryHandle;
	/// <summary>
	/// Shared by the create, subscribe and unsubscribe result handlers, so it holds the id from
	/// whichever of them ran last.
	/// </summary>
	private static PublishedFileId_t m_PublishedFileId;
	private static UGCUpdateHandle_t m_UGCUpdateHandle;
	/// <summary>
	/// Null until the first LoadAll; the CallResult fields below are created in that same block,
	/// and their Set calls need that to have happened.
	/// </summary>
	private static Callback<ItemInstalled_t> m_ItemInstalled;
	private static CallResult<SteamUGCQueryCompleted_t> OnSteamUGCQueryCompletedCallResult;
	private static CallResult<SteamUGCRequestUGCDetailsResult_t> OnSteamUGCRequestUGCDetailsResultCallResult;
	private static CallResult<CreateItemResult_t> OnCreateItemResultCallResult;
	private static CallResult<SubmitItemUpdateResult_t> OnSubmitItemUpdateResultCallResult;
	private static CallResult<RemoteStorageSubscribePublishedFileResult_t> OnRemoteStorageSubscribePublishedFileResultCallResult;
	private static CallResult<RemoteStorageUnsubscribePublishedFileResult_t> OnRemoteStorageUnsubscribePublishedFileResultCallResult;
	#endregion

	/// <summary>
	/// On any read failure it logs and returns the literal "-1" rather than throwing, so callers
	/// get a string either way.
	/// </summary>
	public static string ReadFile(string file) {
		string saveText = "-1";
		try {
			saveText = File.ReadAllText(file);
		}
		catch {
			Debug.Log("Could not read file: " + file);
		}
		return saveText;
	}

	public static string GetMD5_File (string file) {
		return GetMD5(ReadFile(file));
	}

	/// <summary>
	/// The hash is taken over the ASCII bytes of the text and printed as lowercase hex with the
	/// dashes removed, so its 16 bytes give a 32-character string.
	/// </summary>
	public static string GetMD5 (string save) {
		string text = "-1";
		using (MD5 md5 = MD5.Create()) {
			text = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(save))).Replace("-", string.Empty).ToLower();
		}
		return text;
	}

	/// <summary>
	/// The path is relative to WORKSHOP_LOC. The 2x2 size is only a starting size that LoadImage
	/// replaces, and transparent pixels are recoloured before the texture is returned.
	/// </summary>
	public static Texture2D LoadTexture(string path) {
		byte[] fileData = File.ReadAllBytes(WORKSHOP_LOC + path);
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
		FixTransparency(texture);
        return texture;	
	}

	//Prevents artifacts when using the filter bilinear
	public static void FixTransparency(Texture2D texture) {
		 // For each pixel with alpha 0, it copies the colour of an adjacent pixel with non-zero
		 // alpha and leaves the alpha at 0. This way bilinear sampling at shape edges blends
		 // toward the neighbour's colour instead of black; a pixel with no such neighbour becomes
		 // transparent black.
		 Color32[] pixels = texture.GetPixels32();
		 int width = texture.width;
		 int height = texture.height;

		 for (int y = 0; y < height; y++)  {
		     for (int x = 0; x < width; x++) {
		         // Pixels are stored row after row. For width 4, (x=1, y=2) gives i = 9, the
		         // horizontal neighbours are 8 and 10, and the vertical ones are 5 and 13.
		         int i = (y * width) + x;
		         Color32 pixel = pixels[i];

		         if (pixel.a == 0) {
		             pixel.r = 0;
		             pixel.g = 0;
		             pixel.b = 0;

		             bool set = false;

		             // Neighbours are tried in a fixed order: left, right, previous row, next row.
		             // The first one with non-zero alpha wins.
		             if (!set && x > 0) {
		                 // Pixels already handled earlier in the loop still have alpha 0, so
		                 // TryAdjacent rejects them and colours never spread more than one pixel.
		                 set = TryAdjacent(ref pixel, pixels[i - 1]);
		             }

		             if (!set && x < width - 1)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i + 1]);
		             }

		             if (!set && y > 0)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i - width]);
		             }

		             if (!set && y < height - 1)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i + width]);
		             }

		             pixels[i] = pixel;
		         }
		     }
		 }

		 texture.SetPixels32(pixels);
		 texture.Apply();
	}

	/// <summary>
	/// Returns false and leaves the pixel unchanged when the neighbour is fully transparent;
	/// otherwise it copies only the RGB channels.
	/// </summary>
	private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent) {
	    if (adjacent.a == 0) {
	        return false;
	    }

	    pixel.r = adjacent.r;
	    pixel.g = adjacent.g;
	    pixel.b = adjacent.b;

	    return true;
	}

	/// <summary>
	/// Returns only the top-level folder names that do not start with an underscore. The
	/// "_&lt;id&gt;" folders are the copies that Workshop_Downloaded_Check makes of subscribed
	/// items.
	/// </summary>
	public static List<string> GetUserPacks() {
		//Functioun to get a list of all the workshop packs downloaded, excepting the "_(Numbers)" ones (official ones).
		string workshop = WORKSHOP_LOC;
		DirectoryInfo d = new DirectoryInfo(workshop);
		DirectoryInfo[] Dir = d.GetDirectories();
		List<string> name = new List<string>();

		for (int i = 0; i < Dir.Length; i++) {
			//First character isn't a _, meaning its not a downloaded workshop item, but a just user created pack
			if (Dir[i].Name[0] != '_') {
				name.Add(Dir[i].Name);
			}
		}

		return name;
	}

	#region Downloaded / Created packs / Steamworks
	/// <summary>
	/// With checkWorkshop true, it loads local folders, then calls Workshop_Downloaded_Check. That
	/// method clears both lists and calls LoadAll(false) again, so the settings and scene refresh
	/// at the end run twice in that path.
	/// </summary>
	public static void LoadAll(bool checkWorkshop = true) {
		//Loads all the workshop knights and individual sprites.
		if (!Directory.Exists(WORKSHOP_LOC)) {
			Directory.CreateDirectory(WORKSHOP_LOC);
		}
		MakeSureDefaultPreviewExists();
		var workshop = WORKSHOP_LOC;
		var d = new DirectoryInfo(workshop);
		var Dir = d.GetDirectories();
		// Folders without an underscore are queued before "_" folders. Combined with
		// IsAlreadyLoaded and ClearDuplicates, which keep the earlier entry, this order decides
		// which of two matching entries survives.
		List<DirectoryInfo> folders = new List<DirectoryInfo>();
		
		//Get all the non-downloaded workshop items first
		for (int i = 0; i < Dir.Length; i++) {
			//First character isn't a _, meaning its not a downloaded workshop item, but a just user created pack
			if (Dir[i].Name[0] != '_') {
				folders.Add(Dir[i]);
			}
		}

		//Get now all the downloaded ones, which have the priority of overwriting the previous ones.
		Dir = new DirectoryInfo(workshop).GetDirectories();
		for (int i = 0; i < Dir.Length; i++) {
			//First character is a _, meaning its a downloaded workshop item.
			if (Dir[i].Name[0] == '_') {
				folders.Add(Dir[i]);
			}
		}

		foreach (DirectoryInfo folder in folders) {
			// Skips a listed folder that is no longer on disk by the time the loop reaches it.
			if (!Directory.Exists(WORKSHOP_LOC + folder.Name)) {continue;}
			var info = folder.GetFiles("*.ini");
			for (int i = 0; i < info.Length; i++) {
				// Every .ini file in the folder is scanned line by line, and only the "Type" key
				// triggers loading.
				string[] lines = File.ReadAllLines(WORKSHOP_LOC + "/" + folder.Name + "/" + info[i].Name);

				foreach (string line in lines) {
					// "Type=Knight" splits into ["Type", "Knight"]. A line with no "=" gives one
					// element and is skipped, and anything after a second "=" is ignored.
					string[] lineContent = line.Split(new string[] { "=" }, StringSplitOptions.None);
					if (lineContent.Length < 2) {continue;}

					string rootFolder = folder.Name;
					// Drops the four characters of ".ini", so "Sword.ini" gives "Sword". The
					// object constructors receive that same base name.
					string fileName = info[i].Name.Substring(0, info[i].Name.Length - 4);
					
					switch (lineContent[0]) {
						case "Type":
							//We get the type of the file, and the else? only if neccesary (like if we find more data that we need to reach for to create an object)
							switch (lineContent[1]) {
								case "Knight":
									// This break leaves only the inner switch, so an entry already
									// present for this folder and name is not added twice.
									if (IsAlreadyLoaded(rootFolder, fileName)) {break;}
									Debug.Log("Loading Workshop Knight: " + rootFolder + "; " + info[i].Name);
									try {
										// Any exception from the constructor is swallowed and no
										// entry is added, so a bad file is skipped without
										// stopping the load.
										workshopKnights.Add(new Workshop_Knight(folder.Name, info[i].Name.Substring(0, info[i].Name.Length - 4)));
									} catch {}
									//We found null variables, avoid creating this object.
									break; //Case Knight
								case "Weapon":
								case "Secondary":
								case "Helmet":
								case "Armor":
									if (IsAlreadyLoaded(rootFolder, fileName)) {break;}
									Debug.Log("Loading Workshop " + lineContent[1] + ": " + rootFolder + "; " + info[i].Name);
									try {
										workshopIndividualSprites.Add(new Workshop_IndividualSprite(folder.Name, info[i].Name.Substring(0, info[i].Name.Length - 4)));
									} catch {}
									//We found null variables, avoid creating this object.
									break; //Case Weapons, Secondaries, Helmets, Armors
								default:
									Debug.Log("Unknown Workshop type: " + lineContent[1]);
									break;
							}
							break; //Case Type
						default:
							//Do nothing, because we dont care about the rest
							break;
					}
				}
			}
		}
		// Runs after all folders are read, so duplicates between user packs and downloaded copies
		// are removed in a single pass.
		ClearDuplicates();

		//Now, Steamworks stuff
		// Registered once, so later loads neither add registrations nor drop pending results.
		if (m_ItemInstalled == null) {
			m_ItemInstalled = Callback<ItemInstalled_t>.Create(OnItemInstalled);
			OnSteamUGCQueryCompletedCallResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCQueryCompleted);
			OnSteamUGCRequestUGCDetailsResultCallResult = CallResult<SteamUGCRequestUGCDetailsResult_t>.Create(OnSteamUGCRequestUGCDetailsResult);
			OnCreateItemResultCallResult = CallResult<CreateItemResult_t>.Create(OnCreateItemResult);
			OnSubmitItemUpdateResultCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemUpdateResult);
			OnRemoteStorageSubscribePublishedFileResultCallResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnRemoteStorageSubscribePublishedFileResult);
			OnRemoteStorageUnsubscribePublishedFileResultCallResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnRemoteStorageUnsubscribePublishedFileResult);
		}

		// Callers that are already inside the resync pass false, which stops the load → check →
		// load chain after one round.
		if (checkWorkshop) {
			Workshop_Downloaded_Check();
		}
		GameSettings.RecheckWorkshop();
		WorkshopScene.Refresh();
	}
	
	/// <summary>
	/// For each entry, it removes every later entry that Equals_Deep reports as the same and keeps
	/// the earliest one. After a RemoveAt, j is stepped back so the item that shifted into slot j
	/// is still compared.
	/// </summary>
	private static void ClearDuplicates() {
		for (int i = 0; i < workshopKnights.Count; i++) {
			Workshop_Knight knight = workshopKnights[i];
			
			for (int j = i + 1; j < workshopKnights.Count; j++) {
				Workshop_Knight knightSearch = workshopKnights[j];
				if (knight.Equals_Deep(knightSearch)) {
					Debug.Log("Workshop - Found Duplicate: " + knightSearch.GetWorkshopName());
					workshopKnights.RemoveAt(j);
					j--;
				}
			}
		}

		for (int i = 0; i < workshopIndividualSprites.Count; i++) {
			Workshop_IndividualSprite individualSprite = workshopIndividualSprites[i];
			
			for (int j = i + 1; j < workshopIndividualSprites.Count; j++) {
				Workshop_IndividualSprite individualSpriteSearch = workshopIndividualSprites[j];
				if (individualSprite.Equals_Deep(individualSpriteSearch)) {
					Debug.Log("Workshop - Found Duplicate: " + individualSpriteSearch.GetWorkshopName());
					workshopIndividualSprites.RemoveAt(j);
					j--;
				}
			}
		}
	}

	/// <summary>
	/// Collects the distinct Type values from the folder's .ini files, in order of first
	/// appearance. For example, a Knight file and a Weapon file give ["Knight", "Weapon"].
	/// Unrecognised types add nothing.
	/// </summary>
	public static string[] GetTags(string folder) {
		List<string> tags = new List<string>();
		var info = new DirectoryInfo(WORKSHOP_LOC + folder).GetFiles("*.ini");
		for (int i = 0; i < info.Length; i++) {
			// Rebuilds the path from the last segment of the folder name, so the file is read from
			// directly under WORKSHOP_LOC.
			string[] lines = File.ReadAllLines(WORKSHOP_LOC + "/" + (new DirectoryInfo(WORKSHOP_LOC + folder)).Name + "/" + info[i].Name);

			foreach (string line in lines) {
				string[] lineContent = line.Split(new string[] { "=" }, StringSplitOptions.None);
				if (lineContent.Length < 2) {continue;}

				switch (lineContent[0]) {
					case "Type":
						switch (lineContent[1]) {
							case "Knight":
							case "Weapon":
							case "Helmet":
							case "Secondary":
							case "Armor":
								if (tags.IndexOf(lineContent[1]) == -1) {
									tags.Add(lineContent[1]);
								}
								break;
						}
						break;
					default:
						//Do nothing, because we dont care about the rest
						break;
				}
			}
		}
		return tags.ToArray();
	}

	/// <summary>
	/// Builds one "Type: Name" line for each .ini file in the folder. A file with "Type=Helmet" and
	/// "Name=Iron Cap" gives "Helmet: Iron Cap\n".
	/// </summary>
	public static string GetDescription(string folder) {
		string description = string.Empty;
		var d = new DirectoryInfo(WORKSHOP_LOC + folder);
		var info = d.GetFiles("*.ini");
		for (int i = 0; i < info.Length; i++) {
			string[] lines = File.ReadAllLines(WORKSHOP_LOC + "/" + d.Name + "/" + info[i].Name);
			// Defaults used when a file has no recognised Type or no Name line. Later Name lines
			// replace earlier ones.
			string type = "Weapon";
			string name = info[i].Name.Substring(0, info[i].Name.Length - 4);

			foreach (string line in lines) {
				string[] lineContent = line.Split(new string[] { "=" }, StringSplitOptions.None);
				if (lineContent.Length < 2) {continue;}
				switch (lineContent[0]) {
					case "Type":
						switch (lineContent[1]) {
							case "Knight":
							case "Weapon":
							case "Secondary":
							case "Helmet":
							case "Armor":
								type = lineContent[1];
								break;
						}
						break;
					case "Name":
						name = lineContent[1];
						break;
					default:
						//Do nothing, because we dont care about the rest
						break;
				}
			}
			description += type + ": " + name + "\n";
		}
		return description;
	}

	/// <summary>
	/// Mirrors the subscribed items into "_&lt;id&gt;" folders. Every other "_" folder is then
	/// deleted together with its contents, including those of subscribed items whose install info
	/// could not be read or whose source folder was missing.
	/// </summary>
	private static void Workshop_Downloaded_Check() {
		uint itemCount = SteamUGC.GetNumSubscribedItems();
		PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[itemCount];
		SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);
		List<string> versions = new List<string>();
		foreach (PublishedFileId_t item in PublishedFileIDs) {
			ulong SizeOnDisk;
			string Folder;
			uint punTimeStamp;
			// Gives the folder where Steam installed the item. It returns false for items that are
			// not installed yet, and those get no copy on this pass.
			bool success = SteamUGC.GetItemInstallInfo(item, out SizeOnDisk, out Folder, 1024, out punTimeStamp);
			if (success) {
				if (CopyDirectory(Folder, "_" + item.ToString())) {
					versions.Add("_" + item.ToString());
				}
			}
		}
		var workshop = WORKSHOP_LOC;
		var d = new DirectoryInfo(workshop);
		var Dirs = d.GetDirectories();
		foreach (DirectoryInfo item in Dirs) {
			// A folder is removed only if it starts with "_" and was not confirmed in this run, so
			// user-created packs are never touched here.
			if ((versions.IndexOf(item.Name) == -1) && (item.Name[0] == '_')) {
				item.Delete(true);
			}
		}

		// Passes false so the reload does not call back into this method and recurse; the lists are
		// emptied first, so entries of deleted folders go.
		workshopKnights.Clear();
		workshopIndividualSprites.Clear();
		LoadAll(false);
	}

	public static void Upload_Test() {
		Debug.Log("######## UPLOAD TEST");
	}

	/// <summary>
	/// Looks only at the first subscribed item, through a one-element array. If that item has no
	/// install info, it asks Steam to download it with high priority.
	/// </summary>
	private static void Download_Test() {
		PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[1];
		uint itemCount = SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);
		m_PublishedFileId = PublishedFileIDs[0];
		Debug.Log($"SteamUGC.GetSubscribedItems({PublishedFileIDs}, (uint)PublishedFileID.Length) : {itemCount} -- {PublishedFileIDs[0]}");

		ulong SizeOnDisk;
		string Folder;
		uint punTimeStamp;
		bool success = SteamUGC.GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024, out punTimeStamp);
		Debug.Log($"GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024) : {success} -- {SizeOnDisk} -- {Folder} -- {punTimeStamp}");
		if (!success) {
			SteamUGC.DownloadItem(m_PublishedFileId, true);
		}
	}

	/// <summary>
	/// Logs the query result fields and nothing else.
	/// </summary>
	public static void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure) {
		Debug.Log($"[{SteamUGCQueryCompleted_t.k_iCallback}" + " - SteamUGCQueryCompleted_t] - " + $"{pCallback.m_handle} -- {pCallback.m_eResult} -- {pCallback.m_unNumResultsReturned} -- {pCallback.m_unTotalMatchingResults} -- {pCallback.m_bCachedData}");
	}	

    public static void OnSteamUGCRequestUGCDetailsResult(SteamUGCRequestUGCDetailsResult_t pCallback, bool bIOFailure) {
    	Debug.Log($"[{SteamUGCRequestUGCDetailsResult_t.k_iCallback}" + " - SteamUGCRequestUGCDetailsResult_t] - " + $"{pCallback.m_details} -- {pCallback.m_bCachedData}");
    	Debug.Log($"{pCallback.m_details.m_nPublishedFileId} -- {pCallback.m_details.m_eResult} -- {pCallback.m_details.m_eFileType} -- {pCallback.m_details.m_nCreatorAppID} -- {pCallback.m_details.m_nConsumerAppID} -- {pCallback.m_details.m_rgchTitle} -- {pCallback.m_details.m_rgchDescription} -- {pCallback.m_details.m_ulSteamIDOwner} -- {pCallback.m_details.m_rtimeCreated} -- {pCallback.m_details.m_rtimeUpdated} -- {pCallback.m_details.m_rtimeAddedToUserList} -- {pCallback.m_details.m_eVisibility} -- {pCallback.m_details.m_bBanned} -- {pCallback.m_details.m_bAcceptedForUse} -- {pCallback.m_details.m_bTagsTruncated} -- {pCallback.m_details.m_rgchTags} -- {pCallback.m_details.m_hFile} -- {pCallback.m_details.m_hPreviewFile} -- {pCallback.m_details.m_pchFileName} -- {pCallback.m_details.m_nFileSize} -- {pCallback.m_details.m_nPreviewFileSize} -- {pCallback.m_details.m_rgchURL} -- {pCallback.m_details.m_unVotesUp} -- {pCallback.m_details.m_unVotesDown} -- {pCallback.m_details.m_flScore} -- {pCallback.m_details.m_unNumChildren}");
    }

    /// <summary>
    /// Runs when Steam answers the CreateItem call from Try_Upload_Workshop_Pack. It reads the pack
    /// folder, name and failure delegate that were stored there. The legal-agreement flag is
    /// checked before the result code, so that case is always reported as a failure.
    /// </summary>
    public static void OnCreateItemResult(CreateItemResult_t pCallback, bool bIOFailure) {
    	Debug.Log($"[{CreateItemResult_t.k_iCallback}" + " - CreateItemResult_t] - " + $"{pCallback.m_eResult} -- {pCallback.m_nPublishedFileId} -- {pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement}");
    	m_PublishedFileId = pCallback.m_nPublishedFileId;
    	if (pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement) {
    		TryUploadFailure.Invoke("User needs to accept Workshop Legal Agreement");
    	} else {
	    	// An I/O failure is treated like a failed result, so it reaches the default message
	    	// branch.
	    	switch (bIOFailure ? EResult.k_EResultFail : pCallback.m_eResult) {
	    		case EResult.k_EResultOK:

			    	//We have to create a directory with an arbitrary name, then we move all the files we want to upload to that Directory.
			    	m_UGCUpdateHandle = SteamUGC.StartItemUpdate(STEAM_APP_ID, m_PublishedFileId);
			    	// The staging folder is named "_<new id>", which is the same name
			    	// Workshop_Downloaded_Check gives to subscribed copies.
			    	Directory.CreateDirectory(WORKSHOP_LOC + "_" + m_PublishedFileId);
			    	workshopPackUploadId = m_PublishedFileId;
			    	var selectedPack = new DirectoryInfo(WORKSHOP_LOC + workshopPackFolder);
		    		var tocopy = selectedPack.GetFiles();
		    		foreach (var file in tocopy) {
		    			// Copies the pack's files except its preview image and Unity .meta files;
		    			// the preview is set on its own below.
		    			if (file.Name != "preview.jpg" && file.Extension != ".meta") {
		    				file.CopyTo(WORKSHOP_LOC + "_" + m_PublishedFileId + "/" + file.Name, true);
		    			}
		    		}

			    	SteamUGC.SetItemTitle(m_UGCUpdateHandle, workshopPackName);
			    	// Description and tags are read from the staged copy, so they can only be set
			    	// after the copy loop has finished.
			    	SteamUGC.SetItemDescription(m_UGCUpdateHandle, GetDescription("_" + m_PublishedFileId));
			    	SteamUGC.SetItemVisibility(m_UGCUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
			    	SteamUGC.SetItemTags(m_UGCUpdateHandle, GetTags("_" + m_PublishedFileId));
			    	SteamUGC.SetItemContent(m_UGCUpdateHandle, WORKSHOP_LOC + "_" + m_PublishedFileId);
			    	// Prefers the pack's own preview.jpg, which CreatePack writes; otherwise it
			    	// uses the default image that MakeSureDefaultPreviewExists puts in place.
			    	if(new FileInfo(WORKSHOP_LOC + workshopPackFolder + "/preview.jpg").Exists) {
			    		SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + workshopPackFolder + "/preview.jpg");
			    	} else {
			    		SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + "defaultPreview.jpg");
			    	}

					Debug.Log("Beginning upload...");
					
					// Submit the update
					var apiCall = SteamUGC.SubmitItemUpdate(m_UGCUpdateHandle, "Upload");
					OnSubmitItemUpdateResultCallResult.Set(apiCall);

					Debug.Log($"Subscribing to {m_PublishedFileId}");
					// Subscribes the uploader to the new item, so the next resync keeps its
					// "_<id>" folder instead of deleting it.
					apiCall = SteamUGC.SubscribeItem(m_PublishedFileId);
					OnRemoteStorageSubscribePublishedFileResultCallResult.Set(apiCall);

			    	break;
				case EResult.k_EResultInsufficientPrivilege:
					TryUploadFailure.Invoke("The user creating the item is currently banned in the community. ");
					break;
				case EResult.k_EResultTimeout:
					TryUploadFailure.Invoke("The operation took longer than expected, try again");
					break;
				case EResult.k_EResultNotLoggedOn:
					TryUploadFailure.Invoke("This user is not currently logged into Steam.");
					break;
				default:
					TryUploadFailure.Invoke("Upload failure " + pCallback.m_eResult);
					break;
			}
		}
	}

	/// <summary>
	/// Success is reported only when there was no I/O failure and the result is OK. The message
	/// passed is the id saved in OnCreateItemResult, in string form.
	/// </summary>
	public static void OnSubmitItemUpdateResult(SubmitItemUpdateResult_t pCallback, bool bIOFailure) {
		Debug.Log($"[{SubmitItemUpdateResult_t.k_iCallback}" + " - SubmitItemUpdateResult_t] - " + $"{pCallback.m_eResult} -- {pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement}");
		if (!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK) {
			TryUploadSuccess.Invoke(workshopPackUploadId.ToString());
		} else {
			TryUploadFailure.Invoke("Upload failure " + pCallback.m_eResult);
		}
	}

	public static void OnItemInstalled(ItemInstalled_t pCallback) {
		Debug.Log($"[{ItemInstalled_t.k_iCallback}" + " - ItemInstalled_t] - " + $"{pCallback.m_unAppID} -- {pCallback.m_nPublishedFileId}");
		ulong SizeOnDisk;
		string Folder;
		uint punTimeStamp;
		// Looks up install info for the id carried by this callback, and on success resyncs every item.
		bool success = SteamUGC.GetItemInstallInfo(pCallback.m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out punTimeStamp);
		if (success) {
			Workshop_Downloaded_Check();
		}
	}

	public static void OnRemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t pCallback, bool bIOFailure) {
		Debug.Log($"[{RemoteStorageSubscribePublishedFileResult_t.k_iCallback}" + " - RemoteStorageSubscribePublishedFileResult] - " + $"{pCallback.m_eResult} -- {pCallback.m_nPublishedFileId}");
		// Only records the id; no folders change here.
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

	public static void OnRemoteStorageUnsubscribePublishedFileResult(RemoteStorageUnsubscribePublishedFileResult_t pCallback, bool bIOFailure) {
		Debug.Log($"[{RemoteStorageUnsubscribePublishedFileResult_t.k_iCallback}" + " - RemoteStorageUnsubscribePublishedFileResult] - " + $"{pCallback.m_eResult} -- {pCallback.m_nPublishedFileId}");
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

    /// <summary>
    /// Copies only the top-level files of the Steam install folder into WORKSHOP_LOC/newName. A
    /// file is skipped when the target already holds identical bytes. Files in the target that the
    /// source lacks are left in place. It returns false only when the source folder is missing.
    /// </summary>
    private static bool CopyDirectory(string Folder, string newName)
    {
        var dir = new DirectoryInfo(Folder);

        if (!dir.Exists) {
            Debug.Log("Source directory does not exist or could not be found: " + Folder);
            return false;
        }

        if (!Directory.Exists(WORKSHOP_LOC + newName)) {
			Directory.CreateDirectory(WORKSHOP_LOC + newName);
        }

		//Go through the file infos, in search for the ones we want to overwrite
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
        	// Each source file is compared with the file of the same name in the target; missing
        	// or differing files are copied with overwrite.
        	var finfo = new FileInfo(WORKSHOP_LOC + newName + "/" + file.Name);
        	if (finfo.Exists) {
        		if (FileEquals(file.FullName, finfo.FullName)) {
        			continue;
        		} else {
        			file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
        		}
        	} else {
				file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
        	}
        }
        return true;
    }

    /// <summary>
    /// Reads both files fully into memory. Files of different lengths are unequal without a byte
    /// check; otherwise the first differing byte returns false.
    /// </summary>
    public static bool FileEquals(string path1, string path2)
    {
        byte[] file1 = File.ReadAllBytes(path1);
        byte[] file2 = File.ReadAllBytes(path2);
        if (file1.Length == file2.Length)
        {
            for (int i = 0; i < file1.Length; i++)
            {
                if (file1[i] != file2[i])
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

	/// <summary>
	/// The new name gets the source's extension appended. With no name given, the last four
	/// characters of the source name are dropped, so "a.png" is copied as "a.png".
	/// </summary>
	private static void CopyFile(string sourcePath, string targetPath, string newFileNameNoExt = "") {
		var sourceFile = new FileInfo(sourcePath);
		if (newFileNameNoExt == string.Empty) {
			newFileNameNoExt = sourceFile.Name.Substring(0, sourceFile.Name.Length - 4);
		}
		sourceFile.CopyTo(targetPath + "/" + newFileNameNoExt + sourceFile.Extension, true);
	}

	/// <summary>
	/// When the name is taken, it tries the source's base name with 2, 3 and so on: "Sword.png"
	/// becomes "Sword2.png", then "Sword3.png". It returns the chosen name without its last four
	/// characters, such as "Sword2".
	/// </summary>
	private static string CopyFile_DontOverwrite(string sourcePath, string targetPath, string newFileName = "") {
		var sourceFile = new FileInfo(sourcePath);
		if (newFileName == string.Empty) {
			newFileName = sourceFile.Name;
		}
		var i = 2;
		// Numbered retries are always built from the source file's name, even when a different
		// newFileName was passed in.
		while (new FileInfo(targetPath + "/" + newFileName).Exists) {
			newFileName = sourceFile.Name.Substring(0, sourceFile.Name.Length - 4) + i++ + sourceFile.Extension;
		}
		sourceFile.CopyTo(targetPath + "/" + newFileName, true);
		return newFileName.Substring(0, newFileName.Length - 4);
	}

	#endregion

	#region Steamworks

	/// <summary>
	/// Returns true only when the local "_&lt;id&gt;" folder exists. Otherwise it returns false,
	/// and if the id is not among the subscribed items it also subscribes to it, so a later resync
	/// can copy the item in.
	/// </summary>
	public static bool Is_Downloaded(string workshopId) {
		var path = new DirectoryInfo(WORKSHOP_LOC + "_" + workshopId);
		if (!path.Exists) {
			//Get all the downloaded mods
			uint itemCount = SteamUGC.GetNumSubscribedItems();
			PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[itemCount];
			SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);
			foreach (var item in PublishedFileIDs) {
				//If our desired item id its already downloaded, the loading process will continue.
				if (workshopId == string.Empty + item) {
					return false;
				}
			}
			
			//If the item isnt already downloaded, new the workshop will download it, and we will recall this function when its done.
			var apiCall = SteamUGC.SubscribeItem((PublishedFileId_t) ulong.Parse(workshopId));
			OnRemoteStorageSubscribePublishedFileResultCallResult.Set(apiCall);
			return false;
		} else {
			return true;
		}
	}

	public delegate void DelMessageFunc(string message);
	/// <summary>
	/// Set by OnCreateItemResult and read by OnSubmitItemUpdateResult, so it always refers to the
	/// most recent upload.
	/// </summary>
	public static PublishedFileId_t workshopPackUploadId = new PublishedFileId_t();
	private static DelMessageFunc TryUploadSuccess;
	private static DelMessageFunc TryUploadFailure;
	private static string workshopPackFolder = "";
	private static string workshopPackName ="";
	/// <summary>
	/// Fails at once if the folder is missing. Otherwise it stores its arguments in static fields
	/// and asks Steam to create a new community item; the rest of the upload continues in
	/// OnCreateItemResult.
	/// </summary>
	public static void Try_Upload_Workshop_Pack(string folder, string packName, DelMessageFunc success, DelMessageFunc failure) {
		var packToUpload = new DirectoryInfo(WORKSHOP_LOC + folder);
		if (!packToUpload.Exists) {
			Debug.Log("Folder doesnt exist");
			failure("Folder doesn't exist");
			return;
		}

		// Only one set of pending-upload fields exists, so a second call before the first result
		// arrives replaces the folder, name and delegates that the first upload's handlers will
		// use.
		workshopPackFolder = folder;
		workshopPackName = packName;
		TryUploadSuccess = success;
		TryUploadFailure = failure;
		var apiCall = SteamUGC.CreateItem(STEAM_APP_ID, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
		OnCreateItemResultCallResult.Set(apiCall);
	}

	/// <summary>
	/// Wraps the folder and name in a Workshop_Base and tests it with that type's Equals against
	/// every knight and then every individual sprite.
	/// </summary>
	public static bool IsAlreadyLoaded(string parent, string name) {
		Workshop_Base wb = new Workshop_Base(parent, name);

		foreach(Workshop_Knight knight in workshopKnights) {
			if (wb.Equals(knight)) {
				return true;
			}
		}

		foreach(Workshop_IndividualSprite indSprite in workshopIndividualSprites) {
			if (wb.Equals(indSprite)) {
				return true;
			}
		}

		return false;
	}
	#endregion

	#region Getting Lists
	/// <summary>
	/// Knights come first, then individual sprites, each in list order.
	/// </summary>
	public static List<Workshop_Base> GetAllList() {
		List<Workshop_Base> list = new List<Workshop_Base>();

		foreach (Workshop_Knight knight in workshopKnights) {
			list.Add(knight);
		}

		foreach (Workshop_IndividualSprite indSprite in workshopIndividualSprites) {
			list.Add(indSprite);
		}

		return list;
	}

	/// <summary>
	/// Swap sort over all pairs that leaves the newest LastWriteTime first. For times 1, 3, 2 it
	/// gives 3, 1, 2 after the first pass and 3, 2, 1 after the second.
	/// </summary>
	public static List<Workshop_Base> GetAllList_SortDateModified() {
		List<Workshop_Base> list = GetAllList();

		for (int i = 0; i < list.Count; i++) {
			for (int j = i + 1; j < list.Count; j++) {
				if (list[j].GetFileInfo().LastWriteTime > list[i].GetFileInfo().LastWriteTime) {
					Workshop_Base itemContainer = list[j];
					list[j] = list[i];
					list[i] = itemContainer;
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Returns the first knight whose workshop name matches exactly, or null after logging.
	/// </summary>
	public static Workshop_Knight GetWorkshopKnight(string workshopName) {
		//Cross your fingers so that the workshop name is right, as this function is only for finding Knights
		foreach (Workshop_Knight knight in workshopKnights) {
			if (knight.GetWorkshopName() == workshopName) {
				return knight;
			}
		}
		Debug.Log("Cannot find Workshop_Knight " + workshopName + "!");
		return null;
	}

	/// <summary>
	/// Returns the first individual sprite whose workshop name matches exactly, or null after
	/// logging.
	/// </summary>
	public static Workshop_IndividualSprite GetWorkshopIndividualSprite(string workshopName) {
		//Cross your fingers so that the workshop name is right, as this function is only for finding Sprites
		foreach (Workshop_IndividualSprite indSprite in workshopIndividualSprites) {
			if (indSprite.GetWorkshopName() == workshopName) {
				return indSprite;
			}
		}
		Debug.Log("Cannot find Workshop_IndividualSprite " + workshopName + "!");
		return null;
	}

	/// <summary>
	/// Only .jpg files at the top of WORKSHOP_LOC are used, which includes defaultPreview.jpg once
	/// LoadAll has copied it. Results come newest first, and each texture is named after its file
	/// without the extension.
	/// </summary>
	public static List<Texture2D> GetPossibleThumbnailsInWorkshopLoc() {
		//Get texture list for thumbnails
		List<Texture2D> thumbnails = new List<Texture2D>();

		//Get a list of all the locations, sorted by time, and then get their thumbnails, fixing their transparency and naming them;
		var d = new DirectoryInfo(WORKSHOP_LOC);
		var info = d.GetFiles("*.jpg");
		//Sort by time
		for (int i = 0; i < info.Length; i++) {
			for (int j = i + 1; j < info.Length; j++) {
				if (info[j].LastWriteTime > info[i].LastWriteTime) {
					var itemContainer = info[j];
					info[j] = info[i];
					info[i] = itemContainer;
				}
			}
		}
		// LoadTexture also applies FixTransparency to every thumbnail.
		for (int i = 0; i < info.Length; i++) {
			string name = info[i].Name.Substring(0, info[i].Name.Length - 4);
			var thumbtemp = LoadTexture(name + ".jpg");
			thumbtemp.name = name;
			thumbnails.Add(thumbtemp);
		}

		return thumbnails;
	}

	/// <summary>
	/// Holds a PNG from the top of WORKSHOP_LOC, loaded by its base file name.
	/// </summary>
	public struct FileSprite {
		public string fileName;
		public Texture2D texture;
		/// <summary>
		/// A lazily built cache. Because FileSprite is a struct, a cached thumbnail stays only with
		/// the copy that GetTextureThumbnail was called on.
		/// </summary>
		Texture2D textureThumbnail;

		public FileSprite(string fileName) {
			this.fileName = fileName;
			this.texture = LoadTexture(fileName + ".png");
			this.texture.name = "Workshop_Texture_" + fileName;
			this.textureThumbnail = null;
		}

		/// <summary>
		/// Classifies the image by size alone: 256x256 is Weapon or Secondary, 256x768 is Helmet or
		/// Armor, and any other size is Unknown. Knight is never returned.
		/// </summary>
		public ObjectType[] GetPossibleObjectType() {
			if (texture.width == 256 && texture.height == 256) {
				return new ObjectType[2] {ObjectType.Weapon, ObjectType.Secondary};
			}

			if (texture.width == 256 && texture.height == 768) {
				return new ObjectType[2] {ObjectType.Helmet, ObjectType.Armor};
			}
			return new ObjectType[1] {ObjectType.Unknown};
		}

		/// <summary>
		/// Unknown sizes return the whole texture itself. Weapon-sized images copy their full
		/// 256x256. Helmet-sized images copy the 256x256 block that starts 512 pixels up, since
		/// Unity pixel coordinates start at the bottom-left, so that block is the top third.
		/// </summary>
		public Texture2D GetTextureThumbnail() {
			if (textureThumbnail != null) {
				return textureThumbnail;
			}

			textureThumbnail = new Texture2D(256, 256);

			// Only the first possible type matters here, because each pair maps to the same crop.
			switch (GetPossibleObjectType()[0]) {
				case ObjectType.Unknown:
					textureThumbnail = texture;
					break;
				case ObjectType.Weapon:
				case ObjectType.Secondary:
					textureThumbnail.SetPixels(texture.GetPixels(0, 0, 256, 256));
					break;
				case ObjectType.Helmet:
				case ObjectType.Armor:
					textureThumbnail.SetPixels(texture.GetPixels(0, 512, 256, 256));
					break;
			}

			textureThumbnail.Apply();

			return textureThumbnail;
		}
	}

	/// <summary>
	/// Wraps every top-level .png in WORKSHOP_LOC as a FileSprite, newest first by LastWriteTime.
	/// </summary>
	public static List<FileSprite> GetFileSpriteListInWorkshopLoc() {
		//Get texture list for thumbnails
		List<FileSprite> spriteFiles = new List<FileSprite>();

		//Get a list of all the locations, sorted by time, and then get their thumbnails, fixing their transparency and naming them;
		var d = new DirectoryInfo(WORKSHOP_LOC);
		var info = d.GetFiles("*.png");
		//Sort by time
		for (int i = 0; i < info.Length; i++) {
			for (int j = i + 1; j < info.Length; j++) {
				if (info[j].LastWriteTime > info[i].LastWriteTime) {
					var itemContainer = info[j];
					info[j] = info[i];
					info[i] = itemContainer;
				}
			}
		}
		for (int i = 0; i < info.Length; i++) {
			string name = info[i].Name.Substring(0, info[i].Name.Length - 4);
			spriteFiles.Add(new FileSprite(name));
		}

		return spriteFiles;
	}
	#endregion

	#region Workshop Creation Station
	/// <summary>
	/// Used by FileSprite to classify images by size; Knight and Unknown are never used for
	/// cropping.
	/// </summary>
	public enum ObjectType {Weapon, Secondary, Helmet, Armor, Knight, Unknown}

	//For creating a simple 1 property ini with its sprite
	public static void CreateObject(FileSprite fileSprite, string objectName, string objectType, string spawnAs, int useCount) {
		//First, we need to create a directory in the Workshop folder
		string newFolderName = fileSprite.fileName;
		// Picks a free folder named after the sprite, then "name_2", "name_3" and so on. The .ini
		// and .png inside keep the original base name.
		var j = 2;
		while (Directory.Exists(WORKSHOP_LOC + newFolderName + "/")) {
			newFolderName = fileSprite.fileName + "_" + j;
			j++;
		}
		Directory.CreateDirectory(WORKSHOP_LOC + newFolderName); 
		var newFolder = new DirectoryInfo(WORKSHOP_LOC + newFolderName);	
		//We copy the source file to this folder
		var sprite = new FileInfo(WORKSHOP_LOC + fileSprite.fileName + ".png");
		sprite.CopyTo(WORKSHOP_LOC + newFolderName + "/" + sprite.Name, true);
		//And we create the *.ini file with our data
		string spriteName = fileSprite.fileName + ".ini";
		string text = string.Empty;
		// The written file is read back by LoadAll's Type switch. For example:
		// "Type=Weapon\nName=Axe\nSpawnAs=E\nUseCount=3", with no newline after the last line.
		text += "Type=" + objectType + "\n";
		text += "Name=" + objectName + "\n";
		// "Both" and any unrecognised value give "FE"; "Friendly" gives "F" and "Enemy" gives "E".
		string newSpawnAs = "FE";
		switch (spawnAs) {
			case "Both":
				newSpawnAs = "FE";
				break;
			case "Friendly":
				newSpawnAs = "F";
				break;
			case "Enemy":
				newSpawnAs = "E";
				break;
		}
		text += "SpawnAs=" + newSpawnAs + "\n";
		text += "UseCount=" + useCount;
		File.WriteAllText(WORKSHOP_LOC + newFolderName + "/" + spriteName, text);
	}

	//For creating a pack with arbitrary properties
	public static string CreatePack(List<Workshop_Base> list, string packName, string thumbnailFile) {
		//First, we clean the name of the pack, making sure no funny pants creep in
		string cleanPackName = packName.Replace(" ", string.Empty);
		// Spaces are removed first, so "My Pack" becomes "MyPack"; if that folder exists,
		// "MyPack_2", "MyPack_3" and so on are tried.
		var j = 2;
		while (Directory.Exists(WORKSHOP_LOC + cleanPackName + "/")) {
			cleanPackName = packName.Replace(" ", string.Empty) + "_" + j;
			j++;
		}
		//Next, create the directory to copy our files to
		Directory.CreateDirectory(WORKSHOP_LOC + cleanPackName);
		var pack = new DirectoryInfo(WORKSHOP_LOC + cleanPackName);
		FileInfo fInfo;

		//Next, we copy the knights and the individual sprites to it
		foreach (Workshop_Base wb in list) {
			// Each entry's .png and .ini are found by its parent folder and name and copied flat
			// into the pack. A later entry with the same file name overwrites an earlier one.
			fInfo = new FileInfo(WORKSHOP_LOC + wb.parent + "/" + wb.name + ".png");
			fInfo.CopyTo(WORKSHOP_LOC + cleanPackName + "/" + fInfo.Name, true);
			fInfo = new FileInfo(WORKSHOP_LOC + wb.parent + "/" + wb.name + ".ini");
			fInfo.CopyTo(WORKSHOP_LOC + cleanPackName + "/" + fInfo.Name, true);
		}
		
		//Copy the thumbnail and rename it to preview
		fInfo = new FileInfo(WORKSHOP_LOC + thumbnailFile + ".jpg");
		// Saved as preview.jpg, which is the name OnCreateItemResult looks for and also skips when
		// staging the upload.
		fInfo.CopyTo(WORKSHOP_LOC + cleanPackName + "/preview.jpg", true);
		Debug.Log("Created workshop pack: " + packName + "; " + cleanPackName);

		return cleanPackName;
	}

	/// <summary>
	/// Called by LoadAll after the workshop folder has been created, so the copy target's directory
	/// exists. The upload step falls back to this file when a pack has no preview.
	/// </summary>
	public static void MakeSureDefaultPreviewExists() {
		Debug.Log("Making sure defaultPreview.jpg exists");
		// The game ships it in Data/, beside the texts.
		if (!File.Exists(WORKSHOP_LOC + "defaultPreview.jpg")) {
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "defaultPreview.jpg"), WORKSHOP_LOC + "defaultPreview.jpg");
		}
	}

	#endregion
}
