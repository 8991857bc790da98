/*
 * Keeps one XML log file per day in a logs folder under the application's base directory, with a
 * LogContent root that holds an Exceptions section and a Messages section. Each write reloads the
 * day's file through GetDocument, inserts the new entry first so the newest one sits on top, and
 * saves to the path that GetFilePath built. The three write methods swallow their own failures,
 * and only WriteLine throws, on null text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Aura.Core.Common.Interfaces;

namespace AURA.Services
{
    public class LogService : ILogService
    {

        /// <summary>
        /// Recurses through InnerException, wrapping each inner one in its own Exceptions element:
        /// two levels give Exception, Exceptions, Exception, Exceptions, Exception. Date, Time and
        /// Computer describe when and where this runs, not when the exception was thrown.
        /// </summary>
        static XElement SerializeExceptionXml(Exception ex)
        {
            XElement result = new XElement("Exception");

            result.SetElementValue("Source", ex.Source);

            // TargetSite is null when no throwing method is known, and TargetName is then left
            // out.
            if (ex.TargetSite != default(MethodBase))
            {
                result.SetElementValue("TargetName", ex.TargetSite.Name);
            }

            result.SetElementValue("Date", DateTime.Now.ToLongDateString());
            result.SetElementValue("Time", DateTime.Now.ToLongTimeString());
            result.SetElementValue("Computer", System.Net.Dns.GetHostName());
            result.SetElementValue("Error", ex.Message);
            result.SetElementValue("StackTrace", ex.StackTrace);

            if (ex.InnerException != null)
            {
                XElement innerExceptionRef = new XElement("Exceptions");
                innerExceptionRef.Add(SerializeExceptionXml(ex.InnerException));
                result.Add(innerExceptionRef);
            }

            return result;
        }

        public void WriteLog(string message)
        {
            if(message == null)
                return;

            try
            {
                string path;
                XDocument doc = GetDocument(out path);

                XElement mainRoot = doc.Root;
                // Timestamp and user go into an XML comment placed just before the message, unlike
                // the attributes WriteLine uses; with no Messages element nothing is added, but
                // the file is still saved.
                if (mainRoot != null)
                {
                    XElement messageRef = mainRoot.Element("Messages");
                    XComment messageComment = new XComment(
                        string.Format("Timestamp: {0} User: {1}", DateTime.Now, Environment.UserName));

                    XElement messageElement = new XElement("Message", message);

                    if(messageRef != null)
                        messageRef.AddFirst(messageComment, messageElement);
                }

                doc.Save(path);
            }
            catch
            {
            }
        }

        private XDocument GetDocument(out string filePath)
        {
            XDocument doc = null;
            filePath = null;

            try
            {
                filePath = GetFilePath();
                doc = XDocument.Load(filePath);

                // A well-formed file whose root is not LogContent is treated like a missing one.
                if (doc.Element("LogContent") == null)
                    throw new Exception("Invalid log file format");
            }
            catch (Exception)
            {
                // This fresh structure is also used when GetFilePath fails; filePath then stays
                // null and the caller's Save fails inside its own catch. An unreadable file is
                // overwritten by this structure on the caller's next save.
                doc = new XDocument();

                XElement mainElement = new XElement("LogContent");
                doc.Add(mainElement);

                XElement exceptionRef = new XElement("Exceptions");
                mainElement.Add(exceptionRef);

                XElement messageRef = new XElement("Messages");
                mainElement.Add(messageRef);
            }

            return doc;
        }


        private string GetFilePath()
        {
            try
            {
                var currentDomain = AppDomain.CurrentDomain;
                string directory = Path.Combine(currentDomain.BaseDirectory, "logs");

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The yyyy-MM-dd pattern gives one file per calendar day, so every write on that
                // day reloads and rewrites the same file.
                return Path.Combine(directory, string.Format("log{0:yyyy-MM-dd}.xml", DateTime.Now));
            }
            catch (Exception exc)
            {
                throw new Exception("Unable to create log file or directory", exc);
            }
        }

        /// <summary>
        /// Adds the exception, with its inner exceptions, first under Exceptions.
        /// </summary>
        public void WriteErrorLog(Exception objException)
        {
            try
            {
                string path;
                XDocument doc = GetDocument(out path);

                // Root is never null here, because GetDocument returns either a loaded document
                // with a LogContent root or one it built; a loaded file without Exceptions is left
                // unsaved.
                XElement exceptionRef = doc.Root.Element("Exceptions");
                if (exceptionRef != null)
                {
                    exceptionRef.AddFirst(SerializeExceptionXml(objException));
                    doc.Save(path);
                }
            }
            catch
            {
            }
        }


        public void WriteLine(string text)
        {
            if(text == null)
                throw new ArgumentNullException("text");

            try
            {
                string path;
                XDocument doc = GetDocument(out path);

                XElement messageRef = doc.Root.Element("Messages");
                if(messageRef != null)
                {
                    XElement messageElement = new XElement("Message", text);
                    messageElement.SetAttributeValue("Timestamp", DateTime.Now);
                    messageElement.SetAttributeValue("User", Environment.UserName);

                    messageRef.AddFirst(messageElement);

                    doc.Save(path);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the same XML that WriteErrorLog stores, as text, without touching the file.
        /// </summary>
        public string Serialize(Exception exception)
        {
            XElement content = SerializeExceptionXml(exception);

            return content.ToString();
        }
    }
}
