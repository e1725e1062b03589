using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using WebCore;

namespace MobilePortal.WebAPI
{
	///<summary>
	/// This interface is called from the user's mobile device.
	/// These functions must be separate from the reports, because
	/// during the database lookup we don't have the database (security) open.
	///</summary>
	[ServiceContract(Namespace = "", SessionMode=SessionMode.Allowed)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class Lexicon
	{
		[OperationContract()]
		public Dictionary<string, string> LoadLocale(string language, string[] keys)
		{
            // An empty setting falls back to the default lexicon database name.
            String lexDbName = AppSettingsProxy.Instance["connectLanguageDb"];
            if( !(lexDbName.Length > 0) ) {
                lexDbName = "DR Lexicon Web";
            }
            
			// Texts are looked up for the requested language; a failed connect returns null rather
			// than an empty dictionary.
			Translator t = new Translator(language);
			if(t.Connect(lexDbName) == false) {
				return null;
			}
			else {
				Dictionary<String, String> strings = new Dictionary<String, String>();
				for(int x = 0; x < keys.Length; x++) {
					// Keys are stored with the mw_ prefix but returned to the device without it.
					String key = "mw_" + keys[x];
					String val = t.GetString(key);
					// A lookup that returns the key itself has no translation, so that key is left
					// out and the device keeps its own text.
					if(val != key) {
						strings.Add(keys[x], val);
					}
				}
				return strings;
			}
		} // LoadLocale

	} // class Lexicon
}
