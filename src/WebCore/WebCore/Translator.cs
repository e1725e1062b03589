using System;
using System.Data;
using System.Data.Odbc;

namespace WebCore
{
//
//	Database reader for lexicon. Attempts to find the mapped translation for a given
//	input string and current language. Used to localize the Web Client runtime.
//
public class Translator
{
/// <summary>
/// Used as the second lookup when the current language yields no translation.
/// </summary>
public const string DefaultLanguage = "English";
protected OdbcConnection langDbConnection;

public string CurrentLanguage;


public Translator(string language)
{
	CurrentLanguage = language;
}


	//
	//	Connects to DSN, using the given connection string.
	//
public bool Connect(string dsn)
{
	// Only the first successful call opens a connection; later calls reuse it and return true.
	if(langDbConnection == null)
	{
		langDbConnection = new OdbcConnection("DSN="+dsn);
		
		try
		{
		langDbConnection.Open();
		return true;
		}
		catch (Exception x)
		{
		// On a failed open the field is reset to null, so a later call can try again and lookups
		// return the key.
		langDbConnection.Dispose();
		langDbConnection = null;		
		return false;
		}
	}
	else
	  return true;
}


	//
	//	Gets the result string for given key and named language. Returns
	//	the key by default in case of failure or no translation.
	//
public string GetStringByLanguage(string key, string lang)
{
OdbcDataReader	dbreader;
OdbcCommand		odbccmd;
string			resultString;
bool			validLang;

	
	if(langDbConnection != null)
	{
	odbccmd	= langDbConnection.CreateCommand();

	// The language is spliced into the SQL as a column name, so it is used only if it is non-empty
	// letters, digits or underscores; otherwise no query runs.
	validLang = lang != null && System.Text.RegularExpressions.Regex.IsMatch(lang, "^[A-Za-z0-9_]+$");

	odbccmd.CommandText = "SELECT "+lang+" FROM LexiconWeb_tbl WHERE id = ?";
	// A null key is sent as an empty id, but the fallback below still returns the null key.
	odbccmd.Parameters.AddWithValue("id", key ?? "");
	resultString = "";

		try
		{
		if(validLang)
			{
			dbreader = odbccmd.ExecuteReader();

			// A null translation reads as none, so no exception skips the Close below.
			if(dbreader.Read() && !dbreader.IsDBNull(0))			
			{
			resultString = dbreader.GetString(0);
			}
			dbreader.Close();
			}
		}
		catch (Exception x)			
		{
		resultString = "";
		}


	// Fall back to the key
	if(resultString.Length == 0)			
	  resultString = key;

	odbccmd.Dispose();

	return	resultString;
	}

return	key;
}


	//
	//	Translates the given lexicon key into the currently set language
	//	string. If the translation fails, fallback to English and if that
	//	fails, return the key.
	//
public string GetString(string key)
{
string	s;

	s = key;

	if(langDbConnection != null)
	{

	s = GetStringByLanguage(key, CurrentLanguage);

		// A result equal to the key means no translation was found, so the English lookup is tried
		// unless English is already current.
		if(s == key)
		{
		if(CurrentLanguage != DefaultLanguage)
			{
			s = GetStringByLanguage(key, DefaultLanguage);
			}
		}

		
	return	s;
	}

return	key;
}

}

}
