/*
 * Converts posted HTML to PDF in two requests. In mode=generate, the named template folder next to
 * this page is copied into the temp directory under a per-request suffix, the HTML is written into
 * it and wkhtmltopdf runs there; the PDF's path is then registered under a new GUID, which is
 * returned as JSON. In mode=get, the GUID is taken out of the registry, the PDF is sent as an
 * attachment and its temp folder is deleted. The registry is a static dictionary shared by all
 * requests in the application and is only touched under a lock. Each id can be fetched once.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using WebCore;

namespace WebPortal
{
    public class htmltopdf : Page
    {
        protected enum Mode
        {
            Undefined,
            Generate,
            Get
        }

        /// <summary>
        /// Maps each id to the full path of its PDF; an entry stays until a get request removes it.
        /// </summary>
        protected static Dictionary<String, String> pdfIdFiles = new Dictionary<string, string>();

        protected Mode opMode = Mode.Undefined;
        protected String htmlData = "";
        protected String templatePath = "";
        protected String reportName = "";

        protected String wkhtmltopdfexe
        {
            get
            {
                String config = AppSettingsProxy.Instance["wkhtmltopdf"];
                // An empty setting falls back to the default install path.
                return (config != "") ? config : "C:\\Program Files (x86)\\wkhtmltopdf\\wkhtmltopdf.exe";
            }
        }

        protected String pdfId = "";

        // this request's own copy of the template folder, beside any other request's
        protected String tempId = "-" + Guid.NewGuid().ToString("N");

        protected void ResultError(String msg)
        {
            Response.Write(String.Format(Properties.Snippets.PDFResultJSON, "false", "", HttpUtility.JavaScriptStringEncode(msg)));
        }

        protected void ResultOk(String pdfid)
        {
            Response.Write(String.Format(Properties.Snippets.PDFResultJSON, "true", pdfid, "ok"));
        }

        protected Boolean ParseParams()
        {
            // Request[...] looks in the query string, the form, cookies and server variables, so
            // these values may arrive by GET or POST.
            if (Request["mode"] != null)
            {
                switch (Request["mode"])
                {
                    case "generate":
                        opMode = Mode.Generate;
                        if (Request["html"] != null && Request["path"] != null && Request["name"] != null)
                        {
                            // The html value is URL-decoded once more as UTF-8, on top of
                            // ASP.NET's own decoding of the request.
                            htmlData = System.Web.HttpUtility.UrlDecode(Request["html"], System.Text.Encoding.UTF8);
                            templatePath = Request["path"];
                            reportName = Request["name"];
                            // The template path is later joined onto the page folder and the temp
                            // folder, so a path containing ".." or invalid path characters is
                            // refused.
                            if (templatePath.Contains("..") || templatePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                            {
                                return false;
                            }
                            return true;
                        }
                        break;
                    case "get":
                        opMode = Mode.Get;
                        if (Request["pdfid"] != null)
                        {
                            pdfId = Request["pdfid"];
                            lock (pdfIdFiles)
                            {
                                // This only checks that the id exists; GetPDF takes it out under
                                // its own lock and handles the case where it has gone by then.
                                return pdfIdFiles.ContainsKey(pdfId);
                            }
                        }
                        break;
                }
                return false;
            }
            return false;
        }

        protected String StorePDFFile(String filename)
        {
            String newIdStr = Guid.NewGuid().ToString();

            // Registered under the lock because other requests may be reading or removing entries
            // at the same moment.
            lock (pdfIdFiles)
            {
                pdfIdFiles.Add(newIdStr, filename);
            }

            return newIdStr;
        }

        public static void CopyDirectory(string sourceDirectory, string targetDirectory)
        {
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget);
        }
        /// <summary>
        /// Copies the tree recursively and overwrites existing files. CreateSubdirectory also works
        /// when the subdirectory already exists.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Check if the target directory exists, if not, create it.
            if (Directory.Exists(target.FullName) == false)
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it’s new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        protected Boolean CopySourceFiles()
        {
            // GetTempPath ends with a separator, so a template "tpl" and a tempId of "-abc…" give
            // a destination folder named "tpl-abc…" directly inside the temp directory.
            String sourcePath = Path.GetDirectoryName(HttpContext.Current.Request.PhysicalPath) + Path.DirectorySeparatorChar + templatePath;
            String destPath = Path.GetTempPath() + templatePath + tempId;
            try
            {
                CopyDirectory(sourcePath, destPath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        protected void SafeDeletePath(String path)
        {
            // Clean-up is best effort: errors while deleting are ignored so they don't replace the
            // result being reported.
            try
            {
                Directory.Delete(path, true);
            }
            catch
            {
            }
        }

        protected void CreatePDF()
        {
            // Must match the destination built in CopySourceFiles, because every later file goes
            // into that same folder.
            String fwPath = Path.GetTempPath() + templatePath + tempId;
            try
            {
                if (CopySourceFiles())
                {
                    // The HTML is written inside the copied template, named after it
                    // ("tpl-abc…\tpl.html"), so its relative links reach the copied assets.
                    String tmpHTML = fwPath + Path.DirectorySeparatorChar + templatePath + ".html";
                    FileStream htmlStream = File.Open(tmpHTML, FileMode.Create);
                    Byte[] htmlData_Bytes = System.Text.Encoding.UTF8.GetBytes(htmlData);
                    htmlStream.Write(htmlData_Bytes, 0, htmlData_Bytes.Length);
                    htmlStream.Close();

                    String targetPDF = fwPath + Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                    Process wkhtml2pdf = new Process();
                    wkhtml2pdf.StartInfo.FileName = wkhtmltopdfexe;
                    // JavaScript is disabled, and local file access is enabled so the converter
                    // can load the copied assets; both paths are quoted because they may contain
                    // spaces.
                    wkhtml2pdf.StartInfo.Arguments = "--encoding utf8 --disable-javascript --enable-local-file-access \"" + tmpHTML + "\" \"" + targetPDF + "\"";
                    wkhtml2pdf.StartInfo.UseShellExecute = false;
                    wkhtml2pdf.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    wkhtml2pdf.StartInfo.CreateNoWindow = true;
                    wkhtml2pdf.StartInfo.WorkingDirectory = fwPath;

                    wkhtml2pdf.Start();
                    // The request blocks until the converter process exits.
                    wkhtml2pdf.WaitForExit();
                    wkhtml2pdf.Close();

                    // Success is judged only by whether the output file exists, not by the process
                    // exit code.
                    if (File.Exists(targetPDF))
                    {
                        // On success the folder is kept; GetPDF deletes it once the file has been
                        // sent.
                        ResultOk(StorePDFFile(targetPDF));
                    }
                    else
                    {
                        SafeDeletePath(fwPath);
                        ResultError("Can't convert the HTML to PDF.");
                    }
                }
                else
                {
                    SafeDeletePath(fwPath);
                    ResultError("Can't copy source files to temporary dirrectory. Please check temporary directory permissions.");
                }
            }
            catch (Exception e)
            {
                SafeDeletePath(fwPath);
                ResultError(e.Message);
            }
        }

        protected void GetPDF()
        {
            String filename = null;
            lock (pdfIdFiles)
            {
                // a get of the same id that came first has taken it
                if (pdfIdFiles.TryGetValue(pdfId, out filename))
                    pdfIdFiles.Remove(pdfId);
            }
            if (filename == null)
            {
                ResultError("invalid parameters");
                return;
            }
            // The PDF was written directly into the per-request folder, so its parent directory is
            // the whole folder to remove.
            String filenameNoPath = Path.GetFileName(filename);
            String fwPath = Path.GetDirectoryName(filename);

            Response.ContentType = "application/pdf";
            Response.AddHeader("Content-Disposition", "attachment; filename=\"" + filenameNoPath + "\"");
            // Discards any page output buffered so far so that only the PDF bytes are sent.
            Response.Clear();
            // Passing true reads the file into memory, which is why the folder can be deleted
            // straight after; Response.End then stops the page.
            Response.WriteFile(filename, true);
            SafeDeletePath(fwPath);
            Response.End();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (ParseParams())
                {
                    switch (opMode)
                    {
                        case Mode.Generate:
                            CreatePDF();
                            break;
                        case Mode.Get:
                            GetPDF();
                            break;
                        default:
                            ResultError("must not get here");
                            break;
                    }
                }
                else
                {
                    ResultError("invalid parameters");
                }
            }
        }
    }
}
