// Example of the Lexicon Translator: Init on a configuration folder (the one holding the INI file
// that Init reads, whose Language/CurLanguage names the current language), then GetString. The translations live in an Access database (Database/Lexicon.mdb
// beside that folder) read through Microsoft's Jet OLE DB provider; Mono's System.Data.OleDb is not
// implemented, so under Mono Init stops at opening the database and this example ends there.
// Usage: mono LexiconExample.exe [configFolder] [stringCode]
using System;
using System.IO;
using Nordemex.Lexicon;

static class Program
{
    static int Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        string code = args.Length > 1 ? args[1] : "PROJECT_NOT_RUNNING";
        try
        {
            Console.WriteLine("Init({0}): {1}", folder, Translator.Init(folder));
            Console.WriteLine("Language {0}: {1} = {2}", Translator.m_CurrentLanguage, code, Translator.GetString(code));
            return 0;
        }
        catch (LangException e)
        {
            Console.WriteLine("Init stopped ({0}): {1}", e.m_exceptionType, e.Message);
            Console.WriteLine("The translations need Microsoft's Jet OLE DB provider, which Mono does not have; the example ends here.");
            return 2;
        }
    }
}
