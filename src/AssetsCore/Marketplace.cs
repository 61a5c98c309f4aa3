/*
 * Downloads an XML banner feed, turns it into banner categories, caches every banner image in a
 * directory under persistent storage, and serves the results as static lists, textures and
 * localized titles. Awake builds a form that describes the device and starts Reload, whose
 * LoadData coroutine fetches the feed or falls back to the cached copy. Parsing starts one
 * CacheImage coroutine per image. Each started download is listed in _downloadImages, and each one
 * calls CheckLoad when it ends, so the last one sets IsLoad and saves versions. If _existsErrors
 * is set at that point, it wipes the cache instead. Opening a banner first passes the MathUnlocker
 * gate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using LitJson;
using UnityEngine;

namespace AssetsCore {
	public class Marketplace : MonoBehaviour {
		private static string KEY = "marketplace";
		private static string URL = "http://banners.apps.example/market";
			      
		/// <summary>
		/// Unlock clears this after the first gate a banner passes, and nothing here sets it again,
		/// so later banner opens skip the gate.
		/// </summary>
		public static bool IsLocked = true;
		public static int BannerShowPeriod;  
		/// <summary>
		/// Every parsed banner, including those of the four special categories that are moved out
		/// of Categories.
		/// </summary>
		public static List<Banner> AllBanners { get; private set; }
		public static List<Banner> Banners { get; private set; }
		public static List<Banner> BigBanners { get; private set; }
		public static List<Banner> Buttons { get; private set; }
			                
		public static List<Banner> Dynamics { get; private set; }
		public static List<Category> Categories { get; private set; }
		public static string RatingUrl { get; private set; }
		public static bool IsLoad { get; private set; }
		public static string MarketDir { get { return Path.GetFullPath(Application.persistentDataPath + "/market/"); } }		
		public static bool UseBackground { get; private set; }
		private static WWWForm _postData;  
		internal static XmlDocument Document; 
		public static Action<Banner> OnOpen;		                
		private static string _appName;
		/// <summary>
		/// Maps the feed key and each image id to the version string from its last download; it is
		/// persisted as the versions file.
		/// </summary>
		private static Dictionary<string, string> Versions = new Dictionary<string, string>();
		private static Dictionary<string, string> LocalizationData = new Dictionary<string, string>();
		/// <summary>
		/// Ids whose download is still pending. CheckLoad treats an empty list as the end of
		/// loading, and LoadData keeps only these files when it prunes the directory.
		/// </summary>
		private static List<string> _downloadImages;
		/// <summary>
		/// Set by any parse, read or write failure; it makes CheckLoad wipe the cache instead of
		/// finishing normally.
		/// </summary>
		private static bool _existsErrors;
		
		private void Awake(){								
			// The state is static and shared, so only the first instance builds the form, starts
			// loading and subscribes Unlock; later instances return here.
			if(_postData != null) return;			
			BuildConfigCollection.BuildConfiguration configuration = BuildConfigLoader.LoadConfiguration();
			_postData = new WWWForm();
			_postData.AddField("store", configuration.Store.ToString());
			_postData.AddField("language", Application.systemLanguage.ToString());
			_postData.AddField("system", SystemInfo.operatingSystem);
			_postData.AddField("device", SystemInfo.deviceModel); 
			// systemMemorySize is in megabytes, so a device with a 1080-pixel-high screen and 2048
			// MB still asks for 2x images.
			if(Screen.height >= 1500 || SystemInfo.systemMemorySize > 1000){
				_postData.AddField("platform", "2x");
			}
			_appName = configuration.BannerID;	
			Reload();
			MathUnlocker.OnComplete += Unlock;		
		}
		
		private void Unlock(){
			// RateUs also passes through the gate with a string Sender, so only a Banner sender is
			// handled here.
			if(MathUnlocker.Sender is Banner){
				IsLocked = false;
				Open(MathUnlocker.Sender as Banner);
			}
		}
		
		public void Reload(){   
			IsLoad = false;
			_existsErrors = false;
			UseBackground = false;
			AllBanners = new List<Banner>();
			_downloadImages = new List<string>();
			Categories = new List<Category>();			
			LocalizationData.Clear();	
			try{
				string md = MarketDir;
				if(!Directory.Exists(md)) Directory.CreateDirectory(md);					
			} catch (Exception e){
				// Without a usable directory nothing is loaded, and IsLoad stays false.
				return;
			}			
			StartCoroutine(LoadData());
		}
				
		private IEnumerator LoadData(){						
			Versions = LoadObject<Dictionary<string, string>>("versions");			
			if(Versions == null) Versions = new Dictionary<string, string>();						
			// The stored feed version is handed to CachedWWW, and it is refreshed from the
			// response once the feed has been saved.
			string version = Version(KEY);
			WWW wwwObject = WWWUtil.CachedWWW(URL + "?name=" + _appName, _postData, version);		
			yield return wwwObject;			
			if(!string.IsNullOrEmpty(wwwObject.error) || string.IsNullOrEmpty(wwwObject.text)){
				// LoadData returns an empty array rather than null for a missing file. With no
				// cached feed the string is empty, nothing is parsed, and no download ever calls
				// CheckLoad.
				string data = Encoding.UTF8.GetString(LoadData(KEY));
				if(!string.IsNullOrEmpty(data)) ParseData(data);
				yield break;
			}			
			string bannerData = wwwObject.text;
			ParseData(bannerData);		
			// Images started during the parse may still be pending; in that case this CheckLoad
			// returns early and the last download finishes the load.
			if(_existsErrors){ CheckLoad(); yield break; }
			string mDir = MarketDir;
			// This runs in the same frame as ParseData, so every image started there is still
			// listed in _downloadImages and its file is kept; files of banners dropped from the
			// feed are deleted.
			if(Directory.Exists(mDir)){
				DirectoryInfo dir = new DirectoryInfo(mDir); 
				foreach(FileInfo file in dir.GetFiles())
					if(file.Name != "versions" && file.Name != "marketplace" && 
						!_downloadImages.Contains(file.Name)) 
							file.Delete();
			}
			// The raw feed is saved only after a clean parse, under the key name that the pruning
			// loop above keeps.
			SaveData(KEY, bannerData);
			WWWUtil.Version(wwwObject, ref version);			
			if(!string.IsNullOrEmpty(version)) Versions[KEY] = version;
		}
		
		/// <summary>
		/// Any exception during parsing, such as int.Parse failing on a missing bannerShowPeriod,
		/// only sets _existsErrors.
		/// </summary>
		private void ParseData(string data){
			try{
				DoParseData(data);
			} catch(Exception e){
				_existsErrors = true;
			}
		}
		
		private void DoParseData(string data){			
			Document = new XmlDocument();
			// A null resolver stops the parser from fetching external entities or DTDs.
			Document.XmlResolver = null;
			Document.LoadXml(data);							
			XmlNode mainNode = Document.GetElementsByTagName("marketplace")[0];
			BannerShowPeriod = int.Parse(GetAttribute(mainNode, "bannerShowPeriod"));			
			string background = GetAttribute(mainNode, "background");
			if(!string.IsNullOrEmpty(background)){
				UseBackground = true;
				// The background image is cached under the fixed id background, which
				// MarketplaceControl later loads.
				_downloadImages.Add("background");
				StartCoroutine(CacheImage("background", null, background));
			}	
			RatingUrl = GetAttribute(mainNode, "ratingUrl");				
			ParseLocalizations(Document.GetElementsByTagName("language"));
			ParseCategories(Document.GetElementsByTagName("category"));
		}
		
		/// <summary>
		/// Linear scan that returns null when the attribute is absent.
		/// </summary>
		private string GetAttribute(XmlNode node, string name){
			foreach(XmlAttribute attribute in node.Attributes) if(attribute.Name == name) return attribute.Value;
			return null;
		}
		
		private void ParseLocalizations(XmlNodeList localizations){
			foreach(XmlNode node in localizations){
				XmlAttributeCollection attributes = node.Attributes;
				if(attributes == null) continue;
				string id = null;
				foreach(XmlAttribute attribute in attributes) if(attribute.Name == "id") id = attribute.Value;				
				// Only the language block whose id matches Localization.Current is applied. Each
				// child's id attribute becomes a key and its text the value; both are kept for
				// Title and pushed into Localization.
				if(id != Localization.Current) continue;	
				foreach(XmlElement item in node.ChildNodes){
					string key = item.Attributes["id"].Value;
					string value = item.InnerText;			
					LocalizationData[key] = value;
					Localization.Set(key, value);
				}
			}
		}
		
		private void ParseCategories(XmlNodeList categories){
			Categories.Clear(); 
			foreach(XmlNode node in categories){
				XmlAttributeCollection attributes = node.Attributes;
				if(attributes == null) continue;
				string id = null;
				foreach(XmlAttribute attribute in attributes) if(attribute.Name == "id") id = attribute.Value;				
				if(id == null) continue;
				Category model = new Category{Id = id};	
				Categories.Add(model);								
				// Each child element is read twice: its name and value attributes become a
				// category parameter, and the same element is also turned into a banner below.
				foreach(XmlElement param in node.ChildNodes)
					model.Params[param.GetAttribute("name")] = param.GetAttribute("value");				
				foreach(XmlElement item in node.ChildNodes){		
					Banner banner = createBanner(item);
					banner.Category = id;                              
					string src = GetAttribute(item, "src");
					AllBanners.Add(banner);                                        
					model.Banners.Add(banner);                                            
					// The banner id doubles as its image file name, which is resolved through
					// FilePath.
					_downloadImages.Add(banner.Id);	 
					StartCoroutine(CacheImage(banner.Id, null, src));
				}
			}  
			// The four special categories are taken out of Categories and exposed as their own
			// lists. Their banners stay in AllBanners, so RandomBanner can still pick from them.
			// With duplicate ids, only the first match is moved.
			Category big = Categories.Find(it => it.Id == "big");
			if(big != null){Categories.Remove(big); BigBanners = big.Banners;}
			Category buttons = Categories.Find(it => it.Id == "buttons");
			if(buttons != null){Categories.Remove(buttons); Buttons = buttons.Banners;}			
			Category banners = Categories.Find(it => it.Id == "banners");
			if(banners != null){Categories.Remove(banners); Banners = banners.Banners;}
			Category dynamics = Categories.Find(it => it.Id == "dynamics");
			if(dynamics != null){Categories.Remove(dynamics); Dynamics = dynamics.Banners;}
		}   

		/// <summary>
		/// Attributes other than id, url and src go into Params, and child name/value elements are
		/// then set on top, so a child overrides an attribute of the same name.
		/// </summary>
		private Banner createBanner(XmlElement node){
			Banner banner = new Banner();
			foreach(XmlAttribute attribute in node.Attributes){
				switch(attribute.Name){
					case "id": banner.Id = attribute.Value;break;
					case "url": banner.Url = attribute.Value;break;
					case "src": break;					
					default: banner.Params.Add(attribute.Name, attribute.Value);break;
				}
			}
			foreach(XmlElement param in node.ChildNodes)
				banner.Params[param.GetAttribute("name")] = param.GetAttribute("value");
			return banner;
		}
		
		private IEnumerator CacheImage(string id, string version, string url){			
			// A download started after an error only leaves the pending list, so loading can still
			// complete.
			if(_existsErrors){ _downloadImages.Remove(id); CheckLoad(); yield break; }
			// A stored version for this id wins over the passed one, which the callers here pass
			// as null.
			version = Versions.ContainsKey(id) ? Versions[id] : version;			
			WWW wwwObject = WWWUtil.CachedWWW(url, version, null);
			Debug.Log("Download: " + id + " " + wwwObject.url);
			yield return wwwObject;
			// A failed or empty download writes nothing and leaves any earlier cached file in
			// place.
			if(!string.IsNullOrEmpty(wwwObject.error) || wwwObject.bytesDownloaded == 0){
				_downloadImages.Remove(id);
                CheckLoad();
				yield break;
			}
			Debug.Log("Download Complete: " + id);
			WWWUtil.Version(wwwObject, ref version);			
			string fileName = FilePath(id);
			if(fileName == null) _existsErrors = true;
			else {
				try {FileUtil.WriteAllBytes(fileName, wwwObject.bytes);}
				catch(Exception e) { _existsErrors = true;}
			}
			Versions[id] = version;									
			// The id is removed before CheckLoad so that the last download to finish sees an empty
			// list.
			_downloadImages.Remove(id);
			CheckLoad();
		}       
		
		/// <summary>
		/// Runs after every image download; only when none are pending does it mark the load
		/// finished and persist the versions.
		/// </summary>
		private void CheckLoad(){
			if(_downloadImages.Count != 0) return;
			IsLoad = true;
			SaveData("versions", (object)Versions);
            if(_existsErrors){
                // CleanData sets IsLoad back to false and deletes the versions file just saved, so
                // after a failed load anything waiting in DoCheckLoad keeps polling.
                CleanData();            
            } else {  
                // Each banner gets its image version in Params, or null when none was recorded.
                foreach(Banner banner in AllBanners)
                    banner.Params["version"] = Version(banner.Id);                
            }
		}
				
		/// <summary>
		/// Looks up market_ plus the id in the applied language block (for example, id big reads
		/// market_big) and returns an empty string when the key is absent.
		/// </summary>
		public static string Title(string id){
			string key = "market_" + id;
			return LocalizationData.ContainsKey(key) ? LocalizationData[key] : string.Empty;
		}
		
		public static string Title(Category category){
			return Title(category.Id);
		}

		public static string Title(Banner banner){
			return Title(banner.Id);
		}

		public static Category Category(string id){
			return Categories.Find(it => it.Id == id);
		}
		
		public static Texture2D Texture(Banner banner){
			return Texture(banner.Id);
		}
		
		public static Texture2D Texture(string id){
			byte[] data = LoadData(id);			
			if(data == null) return null;
			// The 1x1 size is a placeholder: LoadImage resizes the texture to the decoded image,
			// and Compress(true) compresses it in high quality.
			Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);			
			texture.LoadImage(data);
			texture.Compress(true);
			return texture;
		}
		
		public static Sprite Sprite(Banner banner){
			Texture2D texture = Texture(banner);
			// Uses the full texture with a centred pivot.
			return UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));						
		}
		
		/// <summary>
		/// Two-pass flow. While locked, the first call opens the gate and stores the banner as
		/// Sender, and a call made while a gate is already pending does nothing. Once the gate
		/// completes, Unlock clears IsLocked and calls this again to open the URL and raise OnOpen.
		/// </summary>
		public static void Open(Banner banner){
			if(IsLocked && MathUnlocker.Sender == null){
				MathUnlocker.ShowGlobal(null);
				MathUnlocker.Sender = banner;				
			} else if(!IsLocked && banner != null){
				EventTracker.Log("Banner Open: " + banner.Id);				
				Application.OpenURL(banner.Url);
				if(OnOpen != null) OnOpen(banner);
			}			
		}
		
		/// <summary>
		/// Shows the gate every time, regardless of IsLocked; when the gate completes, the callback
		/// runs before the URL opens.
		/// </summary>
		public static void Open(string url, Action callback = null){
			MathUnlocker.ShowGlobal(()=>{
				if(callback != null)callback();
				Application.OpenURL(url);
			});
		}
		
		/// <summary>
		/// GetFullPath resolves segments such as .., so an id like ../prefs lands outside MarketDir
		/// and yields null; callers treat null as an error or a missing file.
		/// </summary>
		private static string FilePath(string id){
			string baseDir = MarketDir;
			string fileName = Path.GetFullPath(baseDir + id);
			return fileName.StartsWith(baseDir, StringComparison.Ordinal) ? fileName : null;
		}
		
		/// <summary>
		/// Serialises the object to JSON with LitJson; a bad id or a failed write sets
		/// _existsErrors instead of throwing.
		/// </summary>
		public static void SaveData(string id, object data){
			string fileName = FilePath(id);
			if(fileName == null){ _existsErrors = true; return; }
			string json = JsonMapper.ToJson(data);
            try {FileUtil.WriteAllText(fileName, json);}
            catch(Exception e){ _existsErrors = true;}
		}
		
		public static void SaveData(string id, string data){
			string fileName = FilePath(id);
			if(fileName == null){ _existsErrors = true; return; }
            try{FileUtil.WriteAllText(fileName, data);}
            catch(Exception e){ _existsErrors = true;}
		}
		
		/// <summary>
		/// Returns an empty array, never null, for a bad id or a missing file.
		/// </summary>
		public static byte[] LoadData(string id){
			string fileName = FilePath(id);
			if(fileName == null || !File.Exists(fileName)) return new byte[0];
			return File.ReadAllBytes(fileName);
		}
		
		/// <summary>
		/// Returns null for a missing file; unreadable JSON sets _existsErrors and also returns
		/// null.
		/// </summary>
		public static T LoadObject<T>(string id) where T : class {
			string fileName = FilePath(id);
			if(fileName == null || !File.Exists(fileName)) return null;
            try{return JsonMapper.ToObject<T>(File.ReadAllText(fileName));}
            catch(Exception e){ _existsErrors = true; return null;}
		}
		
		/// <summary>
		/// The special lists are the same objects as their former category lists, so clearing them
		/// empties any reference callers still hold. The directory is deleted with all its files,
		/// including versions and the feed, and then recreated empty.
		/// </summary>
		public void CleanData(){						 
			IsLoad = false;
			if(Banners != null) Banners.Clear();
			if(BigBanners != null) BigBanners.Clear();
			if(Buttons != null) Buttons.Clear();
			if(Dynamics != null) Dynamics.Clear();
			if(AllBanners != null) AllBanners.Clear();
			if(Categories != null) Categories.Clear();		
			string mDir = MarketDir;
			if(Directory.Exists(mDir)){
				DirectoryInfo dir = new DirectoryInfo(mDir);
				foreach(FileInfo file in dir.GetFiles())
					file.Delete();
				Directory.Delete(mDir);
			}
			Versions.Clear();		
			Directory.CreateDirectory(mDir);
		}
		
		public static string Version(string id){			
			return Versions.ContainsKey(id) ? Versions[id] : null;
		}
		
		/// <summary>
		/// Polls IsLoad every 0.1 seconds through CoroutineUtil and runs the callback once it is
		/// true; if loading never completes, the callback never runs.
		/// </summary>
		public static void CheckLoad(Action callback){
			CoroutineUtil.Start(DoCheckLoad(callback));
		}
		
		/// <summary>
		/// Matches on the banner's category id, special categories included; when nothing matches,
		/// the callback is silently not called.
		/// </summary>
		public static void RandomBanner(string category, Action<Banner> callback){					
			CheckLoad(()=>{
				if(AllBanners == null) return;				
				List<Banner> banners = AllBanners.FindAll(it => it.Category == category);
				if(banners.Count < 1) return;			
				Banner target = ShuffleUtil.RandomGet(banners);			
				if(target == null) return;
				callback(target);
			});
		}
		
		private static IEnumerator DoCheckLoad(Action callback){			
			while(!IsLoad) yield return new WaitForSeconds(0.1f);								
			callback();			
		}
	}
}
