using System;
using System.IO;
using System.Xml;
using System.Net;

namespace EldeTec {
    /// <summary>
    /// Holds the latest version details read from a remote XML feed and compares them with the
    /// running assembly's own version.
    /// </summary>
    public class UpdateManager {
        const int bufferSize = 1024;

        /// <summary>
        /// These are filled only by ReadLatest as each element is parsed, so a failed read can
        /// leave some of them set and others still at zero or null.
        /// </summary>
        int latestMajorVersion;
        int latestMinorVersion;
        int latestBuild;
        string message;
        string updateURL;

        public int LatestMajorVersion {
            get { return latestMajorVersion; }
        }

        public int LatestMinorVersion {
            get { return latestMinorVersion; }
        }

        public int LatestBuild {
            get { return latestBuild; }

        }

        public int Build {
            // The build is the assembly's build number minus a fixed offset, so an assembly build
            // of 3600 reports 14. The feed's Build value must use the same scale.
            get { return Version.Build - 3586; }
        }

        Version Version {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public int MajorVersion {
            get { return Version.Major; }
        }

        public int MinorVersion {
            get { return Version.Minor; }
        }

        public bool IsUpdateAvailable {
            get {
                // Only build numbers are compared, and major and minor versions play no part.
                // Before a successful ReadLatest, latestBuild is 0, so this is false for any
                // non-negative Build.
                return (latestBuild > Build);
            }
        }

        public string Message {
            get { return message; }
        }   

        public string UpdateURL {
            get { return updateURL; }
        }   

        /// <summary>
        /// The field initializer reads the setting once, when the object is constructed.
        /// </summary>
        string versionFileURL = App.Settings.UpdateURL;

        public UpdateManager() {

        }

        public bool ReadLatest() {
            try {

                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(versionFileURL);
                // The timeout is given in milliseconds.
                req.Timeout = 120000; /*2 minutes*/

                using (XmlReader reader = XmlReader.Create(req.GetResponse().GetResponseStream())) {
                    reader.MoveToContent();
                    // The App check is made here, as the loop below starts past the root element.
                    if (reader.Name != "Update" || reader.GetAttribute("App") != "EldeTec")
                        return false;

                    reader.Read();

                    while (!reader.EOF) {

                        // MoveToContent skips whitespace and comments. A child's closing tag is
                        // stepped over, while the root's closing tag ends parsing with success.
                        if (reader.MoveToContent() == XmlNodeType.EndElement) {
                            if (reader.Name == "Update") {
                                reader.Close();
                                return true;
                            } else {
                                reader.Read();
                            }
                        } else if (reader.MoveToContent() == XmlNodeType.Element) {
                            switch (reader.Name) {

                                case "Update":
                                    reader.MoveToAttribute("App");
                                    if (reader.ReadContentAsString() != "EldeTec") {
                                        reader.Close();
                                        return false;
                                    }
                                    break;

                                case "Version":
                                    // ReadElementContentAsString moves past the closing tag, so
                                    // this case and the other text cases need no extra Read.
                                    string ver = reader.ReadElementContentAsString();

                                    // For "2.10" the dot is at index 1, giving major "2" and minor
                                    // "10". Input with no dot (-1) or a leading dot (0) is
                                    // rejected. "2." gives an empty minor part, which TryParse
                                    // rejects.
                                    int point = ver.IndexOf('.');
                                    if (point < 1)
                                        return false;

                                    string majorVer = ver.Substring(0, point);
                                    string minorVer = ver.Substring(point + 1, ver.Length - point - 1);

                                    if (!int.TryParse(majorVer, out latestMajorVersion))
                                        return false;
                                    if (!int.TryParse(minorVer, out latestMinorVersion))
                                        return false;
                                    break;

                                case "Build":
                                    if (!int.TryParse(reader.ReadElementContentAsString(), out latestBuild))
                                        return false;
                                    break;

                                case "Message_1.0":
                                    message = reader.ReadElementContentAsString();
                                    break;

                                case "URL_1.0":
                                    updateURL = reader.ReadElementContentAsString();
                                    break;

                                default:
                                    // Skipping the unknown element and its children keeps the loop
                                    // moving forward.
                                    reader.Skip();
                                    break;
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Network errors, XML errors and a missing App attribute all land here, are
                // written to the trace output and report failure.
                System.Diagnostics.Trace.WriteLine("Error reading update info: " + e.Message);
                return false;
            }
            // This is reached only if the loop ends at EOF without meeting the root's closing tag.
            return false;
        }

        
    }
}
