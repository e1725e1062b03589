/* =================================================================

    Language support class

usage:
    Translator.Init(path)           | must init before using (loads from ini)
    Translator.GetString(->str<-)
    Translator.GetLanguageList()
=================================================================== */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;

namespace Nordemex.Lexicon
{
    public class Translator
    {
        public class LangArgs : EventArgs
        {
            public string m_Lang;
            public LangArgs(string lang)
            {
                m_Lang = lang;
            }
        } // class LangArgs

        /// <summary>
        /// Raised with a null sender and a LangArgs carrying the new language; handlers must cast
        /// the args to read it.
        /// </summary>
        public static event EventHandler OnChangeLanguage;

        // static objects that live in the DLL
        protected static Dictionary<string, LanguagePack> m_LangCache = new Dictionary<string, LanguagePack>();    // eg: m_LangCache["US_English"].Add(id, str);

        //============================ global properties =================
        protected static bool m_IntUseCache = true;
        /// <summary>
        /// Static initializers run in textual order, but m_DefaultLanguage is a property, so this
        /// reads "English" even though it is declared further down.
        /// </summary>
        protected static string m_IntCurrentLanguage = m_DefaultLanguage;
        protected static bool m_Inited = false;

        // open connection to Access database file
        // only one connection throughout this DLL
        protected static OleDbConnection m_AccessConn = null;

        #region document public method {
        /// <summary>
        /// public method
        /// </summary>
        public static bool m_UseCache
        {
            get { return m_IntUseCache; }
            set { m_IntUseCache = value; }
        } // property m_UseCache

        public static string m_CurrentLanguage
        {
            get
            {
                return m_IntCurrentLanguage;
            }
            set
            {
                // The new language is stored before the cache load, so it stays current even if
                // the load fails and the exception below is thrown.
                m_IntCurrentLanguage = value;
                // if use cache is on, reload
                if (m_UseCache)
                    if (!LoadStringCache(m_IntCurrentLanguage))
                        throw new LangException(LangException.ExceptionTypes.DatabaseError);

                // if registered for triggers to fire on language change, fire now
                if (OnChangeLanguage != null)
                    OnChangeLanguage(null, new LangArgs(m_CurrentLanguage));
            }
        } // property m_CurrentLanguage

        public static String m_DefaultLanguage
        {
            get
            {
                return "English";
            }
        } // property m_DefaultLanguage

        /// <summary>
        /// destructor
        /// </summary>
        ~Translator()
        {
            CloseDB();
        } // destructor

        /// <summary>
        /// public static methods
        /// </summary>
        public static bool Init(string path)
        {
            if (!m_Inited) {
                // The settings file is looked up directly inside path, and the database one level
                // up, in a Database folder beside it.
                IniFile iniFile = new IniFile(System.IO.Path.Combine(path, "DreamReport.ini"));
                string strCurLanguage = iniFile.ReadValue("Language", "CurLanguage");
                // An empty CurLanguage value falls back to "English".
                if (strCurLanguage.Length == 0)
                    strCurLanguage = m_DefaultLanguage;

                // A failure to open throws out of Init, leaving m_Inited false and no connection,
                // so Init can be called again.
                OpenDB(System.IO.Path.Combine(path, "..", "Database", "Lexicon.mdb"));
                try {
                    // Setting the property loads the cache and fires OnChangeLanguage, so
                    // listeners registered before Init are notified here.
                    m_CurrentLanguage = strCurLanguage;
                } catch (Exception) {
                    try {
                        // Fallback when the configured language column cannot be loaded; if
                        // English also fails, Init closes the connection and returns false, so
                        // a later Init can open it again.
                        m_CurrentLanguage = m_DefaultLanguage;
                    } catch (Exception) {
                        CloseDB();
                        return m_Inited; // return false
                    }
                }
                m_Inited = true;
                return m_Inited;
            } else {
                // already inited
                return m_Inited;
            }
        } // function Init()

        public static List<string> GetLanguageList()
        {
            if (m_AccessConn != null) {
                try {
                    string[] restrictionValues = new string[4];
                    // The third restriction is the table name: each language is a column of the
                    // Lexicon table, beside the Str_Code column of the codes.
                    restrictionValues[2] = "Lexicon";

                    DataTable objColumns = m_AccessConn.GetSchema("Columns", restrictionValues);

                    List<string> rtn = new List<string>();
                    foreach (DataRow row in objColumns.Rows)
                        if (row["COLUMN_NAME"].ToString() != "Str_Code")
                            rtn.Add(row["COLUMN_NAME"].ToString());

                    return rtn;
                } catch (Exception e) {
                    throw new LangException(LangException.ExceptionTypes.DatabaseError, e.Message);
                }
            } else {
                throw new LangException(LangException.ExceptionTypes.DatabaseError, "Not connected");
            }
        } // function GetLanguageList() 

        public static string GetString(string id)
        {
            if (m_UseCache)
                return GetCachedString(id, m_CurrentLanguage, true);
            else
                return GetDBString(id, m_CurrentLanguage);
        } // function GetString()

        public static string GetString(string id, string lang)
        {
            if (m_UseCache)
                return GetCachedString(id, lang, true);
            else
                return GetDBString(id, lang);
        } // function GetString()
        #endregion document public method }

        #region document protected method {
        /// <summary>
        /// private functions
        /// </summary>
        protected static string GetCachedString(string id, string lang, bool recursive)
        {
            if (m_LangCache.ContainsKey(lang)) {
                if (m_LangCache[lang].m_Dictionary.ContainsKey(id))
                    return m_LangCache[lang].m_Dictionary[id];
                else {
                    // Missing code: try the default language before giving up and returning the
                    // code itself.
                    if (!m_LangCache.ContainsKey(m_DefaultLanguage)) {
                        LoadStringCache(m_DefaultLanguage);
                    }
                    // If the default language cannot be loaded, this lookup throws
                    // KeyNotFoundException rather than returning id.
                    if (m_LangCache[m_DefaultLanguage].m_Dictionary.ContainsKey(id))
                        return m_LangCache[m_DefaultLanguage].m_Dictionary[id];
                    else
                        return id;
                }
            } else {
                // The recursive flag allows exactly one reload; if the load fails, the second pass
                // returns the code.
                LoadStringCache(lang);
                if (recursive)
                    return GetCachedString(id, lang, false);
                else
                    return id;
            }
        }

        protected static string GetDBString(string id, string lang)
        {
            if (m_AccessConn != null) {
                try {
                    // The language is spliced into the SQL as a bracketed column name, since it
                    // cannot be a parameter; the code itself goes in as a positional OLE DB
                    // parameter. A code with no text in this language is not found, as if missing.
                    string sql = String.Format("SELECT Str_Code, [{0}] FROM Lexicon WHERE Str_Code=? AND [{0}] IS NOT NULL", lang);
                    OleDbCommand objCommand = new OleDbCommand(sql, m_AccessConn);
                    objCommand.Parameters.AddWithValue("@Str_Code", id);

                    OleDbDataAdapter objAdapter = new OleDbDataAdapter(objCommand);
                    DataTable objDataTable = new DataTable();
                    objAdapter.Fill(objDataTable);

                    switch (objDataTable.Rows.Count) {
                        case 0: // nothing found
                            // Falls back to the default language once; the default itself returns
                            // the code, which stops the recursion.
                            if (lang != m_DefaultLanguage)
                                return GetDBString(id, m_DefaultLanguage);
                            return id;
                        case 1: // exactly one result found
                            return objDataTable.Rows[0][1].ToString();
                        default:
                            // Duplicate codes are caught below and reduced to returning the id,
                            // like every other database error.
                            throw new LangException(LangException.ExceptionTypes.IntegrityError, "Multiple string instances found for lang=" + lang + " id=" + id);
                    }
                } catch (Exception) {
                    return id;
                }
            } else
                return id;
        }

        protected static bool LoadStringCache(string lang)
        {
            if (m_AccessConn != null) {
                if (m_LangCache.ContainsKey(lang)) {
                    // The old pack is dropped first, so a failed reload leaves this language
                    // uncached and the next lookup retries the load.
                    m_LangCache.Remove(lang);
                }
                try {
                    // load in this language; codes with no text in it are left out, so lookups
                    // fall back to the default language
                    string sql = String.Format("SELECT Str_Code, [{0}] FROM Lexicon WHERE [{0}] IS NOT NULL", lang);
                    OleDbCommand objCommand = new OleDbCommand(sql, m_AccessConn);

                    OleDbDataAdapter objAdapter = new OleDbDataAdapter(objCommand);
                    DataSet objDataSet = new DataSet();
                    objAdapter.Fill(objDataSet);

                    m_LangCache.Add(lang, new LanguagePack(lang));
                    foreach (DataRow row in objDataSet.Tables[0].Rows)
                        m_LangCache[lang].Add(row[0].ToString(), row[1].ToString());

                    return true;
                } catch {
                    return false;
                }
            } else {
                return false;
            }
        }

        protected static void OpenDB(string path)
        {
            if (m_AccessConn == null) {
                // The Jet 4.0 provider exists only for 32-bit processes, so the host must run as
                // x86.
                string open = "Provider=Microsoft.Jet.OLEDB.4.0;User Id=Admin;Password=;Data Source=" + path;
                try {
                    m_AccessConn = new OleDbConnection(open);
                    m_AccessConn.Open();
                } catch (Exception e) {
                    m_AccessConn = null;
                    throw new LangException(LangException.ExceptionTypes.DatabaseError, e.Message);
                }
            } else {
                // already open
                throw new LangException(LangException.ExceptionTypes.DatabaseError, "Already opened");
            }
        } // function OpenDB()

        protected static void CloseDB()
        {
            if (m_AccessConn != null) {
                m_AccessConn.Close();
                m_AccessConn.Dispose();
                m_AccessConn = null;
            }
        } // function CloseDB()
        #endregion document protected method }

        // language dictionary
        protected class LanguagePack
        {
            public LanguagePack(string lang)
            {
                m_Language = lang;
                m_Dictionary = new Dictionary<string, string>();
            }
            public void Add(string id, string value)
            {
                // The indexer assigns rather than Add, so a repeated id replaces the value instead
                // of throwing.
                m_Dictionary[id] = value;
            }
            public string m_Language;
            public Dictionary<string, string> m_Dictionary;
        } // class LanguagePack
    } // class Translator

} // namespace Nordemex.Lexicon
