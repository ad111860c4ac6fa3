/*
 * Unpacks an EPUB archive from a stream into in-memory entries keyed by absolute path with forward
 * slashes. It then reads the container file to find the package document. The package's spine and
 * manifest map reading-order ids to content-file paths, and the NCX table of contents gives each
 * navigation target a numbered anchor. ReadFile must run first; the getters afterwards return the
 * dictionaries and the rewritten NCX text it filled. Every lookup depends on the key format built
 * in DecompressStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Allavik.ELibrary.Document.Epub
{
    public class EPubIndexReader
    {
        /// <summary>
        /// Filled with each spine idref in the order found; the value stays empty until the
        /// manifest supplies a path that exists in fsdic.
        /// </summary>
        private Dictionary<string, string> filedic;
        /// <summary>
        /// Maps an NCX target file name, or an href found in the content text, to an anchor name
        /// such as feellink0000.
        /// </summary>
        private Dictionary<string, string> dicids;
        /// <summary>
        /// Maps NCX label text to its anchor; when labels repeat, the first one is kept.
        /// </summary>
        private Dictionary<string, string> dicindex;
        /// <summary>
        /// Nesting depth of each label in dicindex, keyed the same way.
        /// </summary>
        private Dictionary<string, int> dicindexdepth;
        /// <summary>
        /// Every file entry of the archive, keyed by its absolute path with backslashes turned into
        /// forward slashes.
        /// </summary>
        private Dictionary<string, MemoryStream> fsdic;
        /// <summary>
        /// NCX XML after its content src attributes were rewritten to local anchors.
        /// </summary>
        private string finalndx = string.Empty;
        /// <summary>
        /// Directory of the package document, set while the manifest is scanned.
        /// </summary>
        private string indexpath = string.Empty;

        public EPubIndexReader()
        {
            filedic = new Dictionary<string, string>();
            dicids = new Dictionary<string, string>();
            dicindex = new Dictionary<string, string>();
            dicindexdepth = new Dictionary<string, int>();
            fsdic = new Dictionary<string, MemoryStream>();
        }

        /// <summary>
        /// Returns true only when the archive unzips, the package document is found and filedic
        /// ends non-empty. An NCX that fails to load returns false at once. Only fsdic is cleared
        /// per call, so the other dictionaries accumulate across calls on one instance.
        /// </summary>
        public bool ReadFile(Stream epubstream, string tmppath)
        {
            Path.Combine(tmppath);

            var container = string.Empty;
            var opfPath = string.Empty;

            var isunzip = DecompressStream(epubstream, tmppath);

            if (isunzip)
            {
                // Takes the first entry ending in META-INF/container.xml; if none matches,
                // container stays empty and the load below is skipped.
                foreach (var key in fsdic.Keys)
                {
                    if (key.EndsWith("META-INF/container.xml"))
                    {
                        container = key;
                        break;
                    }
                }

                var containerdoc = new XmlDocument();
                containerdoc.XmlResolver = null;

                if (fsdic.ContainsKey(container))
                    containerdoc.Load(fsdic[container]);

                // Each rootfile overwrites opfPath, so the last one listed wins.
                foreach (XmlNode node in containerdoc.GetElementsByTagName("rootfile"))
                    opfPath = node.Attributes["full-path"].Value;

                containerdoc = null;

                // Reduces the container path to the archive root so the relative full-path can be
                // joined to it. For example, /tmp/book/META-INF/container.xml gives /tmp/book, and
                // OEBPS/content.opf then gives /tmp/book/OEBPS/content.opf.
                tmppath = container.Replace("/META-INF/container.xml","");

                opfPath = Path.Combine(tmppath, opfPath).Replace("\\", "/");

                if (fsdic.ContainsKey(opfPath))
                {
                    var opfdoc = new XmlDocument();
                    opfdoc.XmlResolver = null;
                    var itemrefstring = "";
                    var idrefstring = "";
                    var hrefitemstring = "";

                    opfdoc.Load(fsdic[opfPath]);

                    // GetElementsByTagName matches the qualified name literally, so both the plain
                    // and the opf:-prefixed spellings are tried.
                    if (opfdoc.GetElementsByTagName("itemref").Count > 0)
                    {
                        itemrefstring = "itemref";
                    }
                    else if (opfdoc.GetElementsByTagName("opf:itemref").Count > 0)
                    {
                        itemrefstring = "opf:itemref";
                    }

                    if (opfdoc.GetElementsByTagName("opf:item").Count > 0)
                    {
                        hrefitemstring = "opf:item";
                    }
                    else if (opfdoc.GetElementsByTagName("item").Count > 0)
                    {
                        hrefitemstring = "item";
                    }

                    idrefstring = "idref";

                    // Seeds filedic with each spine idref and an empty path; Add throws on a
                    // repeated idref.
                    foreach (XmlNode node in opfdoc.GetElementsByTagName(itemrefstring))
                    {
                        filedic.Add(node.Attributes[idrefstring].Value, "");
                    }

                    // Read file path list
                    foreach (XmlNode inode in opfdoc.GetElementsByTagName(hrefitemstring))
                    {
                        var inelement = inode as XmlElement;

                        // Manifest items without a media-type attribute are ignored.
                        if (inelement.HasAttribute("media-type"))
                        {
                            if (inelement.Attributes["media-type"].Value == "application/xhtml+xml")
                            {
                                indexpath = Path.GetDirectoryName(opfPath);
                                // The href is resolved against the package directory, made
                                // absolute, given forward slashes and then percent-decoded so that
                                // it matches an fsdic key. For example, Text/ch%201.xhtml gives
                                // …/OEBPS/Text/ch 1.xhtml.
                                var fullpath = Path.GetFullPath(Path.Combine(indexpath, inelement.Attributes["href"].Value));
                                fullpath = System.Web.HttpUtility.UrlDecode(fullpath.Replace("\\", "/"));

                                // An XHTML item found in the archive fills its spine slot only if
                                // its id is in the spine; an item missing from the archive drops
                                // its id from filedic.
                                if (fsdic.ContainsKey(fullpath))
                                {
                                    if (filedic.ContainsKey(inelement.Attributes["id"].Value))
                                    {
                                        filedic[inelement.Attributes["id"].Value] = fullpath;
                                    }
                                }
                                else
                                {
                                    filedic.Remove(inelement.Attributes["id"].Value);
                                }

                                continue;
                            }
                            else if (inelement.Attributes["media-type"].Value == "application/x-dtbncx+xml" || inelement.Attributes["href"].Value == "toc.ncx")
                            {
                                var index = 0;
                                // This local indexpath hides the field of the same name. Unlike
                                // XHTML hrefs, it is neither made absolute nor decoded before the
                                // lookup.
                                var indexpath = Path.Combine(Path.GetDirectoryName(opfPath), inelement.Attributes["href"].Value).Replace("\\", "/");

                                var indexdoc = new XmlDocument();
                                indexdoc.XmlResolver = null;

                                try
                                {
                                    if (fsdic.ContainsKey(indexpath))
                                        indexdoc.Load(fsdic[indexpath]);
                                }
                                catch (Exception)
                                {
                                    return false;
                                }

                                // If the NCX was absent from fsdic, indexdoc is empty and the loop
                                // does nothing, but finalndx is still overwritten.
                                foreach (XmlNode ncxnode in indexdoc.GetElementsByTagName("navPoint"))
                                {
                                    // Depth counts the '/'-separated parts left once the
                                    // /ncx[1]/navMap[1]/ prefix is removed from FindXPath's
                                    // string. For example,
                                    // /ncx[1]/navMap[1]/navPoint[2]/navPoint[1] gives 2.
                                    var depth = HtmlToXamlConverter.FindXPath(ncxnode).Replace("/ncx[1]/navMap[1]/", "").Split('/').Length;

                                    var ncxelement = ncxnode as XmlElement;

                                    // GetElementsByTagName searches all descendants, so the first
                                    // content and text elements found are used.
                                    var navpointnode = ncxelement.GetElementsByTagName("content")[0];
                                    var navtextnode = ncxelement.GetElementsByTagName("text")[0];

                                    navtextnode.InnerText = navtextnode.InnerText.Replace("\r", "");

                                    // Only the file name is kept, so a #fragment stays attached,
                                    // and equal names in different folders share one anchor.
                                    var filename_ = Path.GetFileName(navpointnode.Attributes["src"].Value);
                                    filename_ = System.Web.HttpUtility.UrlDecode(filename_);

                                    // The first navPoint for a file name gets the next numbered
                                    // anchor (index 0 gives feellink0000, index 12 gives
                                    // feellink0012), and its src becomes that local link. Later
                                    // navPoints for the same name reuse the anchor, and index
                                    // advances only for new names.
                                    if (!dicids.ContainsKey(filename_))
                                    {
                                        dicids.Add(filename_, "feellink" + index.ToString("D4"));

                                        navpointnode.Attributes["src"].Value = "#feellink" + index.ToString("D4");

                                        if (!dicindex.ContainsKey(navtextnode.InnerText))
                                        {
                                            dicindex.Add(navtextnode.InnerText, "feellink" + index.ToString("D4"));
                                            dicindexdepth.Add(navtextnode.InnerText, depth);
                                        }

                                        index++;
                                    }
                                    else
                                    {
                                        navpointnode.Attributes["src"].Value = "#" + dicids[filename_];
                                    }
                                }

                                // If the manifest lists several NCX items, the last one processed
                                // wins.
                                finalndx = indexdoc.OuterXml;
                            }
                        }
                    }

                    //read original file
                    var sb = new System.Text.StringBuilder();
                    // Concatenates the text of every resolved spine file, skipping ids whose path
                    // stayed empty. Reading leaves those MemoryStreams positioned at their end for
                    // later callers of Getfsdics.
                    foreach (string strfile in filedic.Values)
                    {
                        if (!string.IsNullOrEmpty(strfile))
                        {
                            var reader = new StreamReader(fsdic[strfile.Replace("\\", "/")]);
                            sb.Append(reader.ReadToEnd());
                        }
                    }

                    var strXhtml = sb.ToString();
                    // Matches href attributes whose value is either double-quoted or an unquoted
                    // run of non-space characters; m.Value is the whole match, not just the group.
                    var hreftag = System.Text.RegularExpressions.Regex.Matches(strXhtml, "href\\s*=\\s*(?:\"(?<1>[^\"]*)\"|(?<1>\\S+))");

                    foreach (System.Text.RegularExpressions.Match m in hreftag)
                    {
                        if (m.Success)
                        {
                            // Example: href="ch%202.xhtml#s1" becomes ch 2.xhtml#s1.
                            var href = System.Web.HttpUtility.UrlDecode(m.Value.Replace("href=", "").Replace("\"", ""));

                            var filename_ = string.Empty;

                            // Path.GetFileName can throw on characters invalid in a path; such an
                            // href is then treated as having no file name.
                            try
                            {
                                filename_ = Path.GetFileName(href);
                            }
                            catch
                            {
                                filename_ = string.Empty;
                            }

                            // Stylesheet links and hrefs already mapped, including NCX-derived
                            // names, are skipped.
                            if (!href.EndsWith(".css") && !dicids.ContainsKey(href))
                            {
                                var indexnames = href.Split('#');
                                var hrefname = string.Empty;

                                // With no '#', the name comes from the file name; with one '#', it
                                // comes from the fragment; with more than one, hrefname stays
                                // empty.
                                if (indexnames.Length == 1)
                                {
                                    if (!string.IsNullOrEmpty(filename_))
                                        hrefname = HtmlToXamlConverter.FileNameToObjName(filename_);
                                }
                                else if (indexnames.Length == 2)
                                {
                                    hrefname = HtmlToXamlConverter.FileNameToObjName(indexnames[1]);
                                }

                                // A name already used as a value gets an underscore prefix, so a
                                // second link deriving x maps to _x. Only the bare name is
                                // checked, so a third would also map to _x.
                                if (dicids.ContainsValue(hrefname) == false)
                                {
                                    if (dicids.ContainsKey(href) == false)
                                        dicids.Add(href, hrefname);
                                }
                                else
                                {
                                    if (dicids.ContainsKey(href) == false)
                                        dicids.Add(href, "_" + hrefname);
                                }
                            }
                        }
                    }

                    // Success means at least one spine id survived the manifest matching.
                    if (filedic.Count == 0)
                        return false;
                    else
                        return true;
                }
            }

            // Reached when unzipping fails or the package document path is not among the entries.
            return false;
        }

        /// <summary>
        /// Each getter returns the live dictionary or value held by this reader, not a copy.
        /// </summary>
        public Dictionary<string, string> GetIndexNames()
        {
            return dicids;
        }

        public Dictionary<string, string> GetFileLists()
        {
            return filedic;
        }

        public Dictionary<string, string> GetIndexLists()
        {
            return dicindex;
        }

        public Dictionary<string, int> GetIndexDepth()
        {
            return dicindexdepth;
        }

        public string GetNdxValue()
        {
            return finalndx;
        }

        public Dictionary<string, MemoryStream> Getfsdics()
        {
            return fsdic;
        }

        /// <summary>
        /// Extracts each file entry of a zip on disk into targetDir. Any exception while opening or
        /// reading returns false, while a false result from ExtractFile is ignored.
        /// </summary>
        bool DecompressArchive(string fileName, string targetDir)
        {
            var success = true;

            try
            {
                using (var zipstream = new ZipFile(fileName))
                {
                    foreach (ZipEntry entry in zipstream)
                    {
                        if (entry.IsFile)
                            ExtractFile(zipstream.GetInputStream(entry), entry, targetDir);
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Buffers each file entry into its own MemoryStream; nothing is written to disk. Any
        /// exception, including a duplicate key from Add, returns false and keeps the entries read
        /// so far. DoEvents after each entry lets a Windows Forms UI keep processing messages
        /// during a long unzip.
        /// </summary>
        bool DecompressStream(Stream inzipstream, string targetDir)
        {
            fsdic.Clear();

            var success = true;

            try
            {
                using (var zipstream = new ZipInputStream(inzipstream))
                {
                    ZipEntry entry;
                    while ((entry = zipstream.GetNextEntry()) != null)
                    {
                        if (entry.IsFile)
                        {
                            var entryPath = Path.GetFullPath(Path.Combine(targetDir, entry.Name)).Replace("\\", "/");

                            byte[] entryBytes;

                            using (var entrydata = new MemoryStream())
                            {
                                // Copies the current entry until its end, through the shared
                                // buffer.
                                StreamUtils.Copy(zipstream, entrydata, GetBuffer());
                                entryBytes = entrydata.ToArray();
                            }

                            fsdic.Add(entryPath, new MemoryStream(entryBytes));

                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// A rooted entry name loses its root, so C:\docs\a.txt becomes docs\a.txt and lands under
        /// targetDir. The target directory is created first, and a failure there returns false. The
        /// copied file then takes the entry's timestamp.
        /// </summary>
        bool ExtractFile(Stream inputStream, ZipEntry theEntry, string targetDir)
        {
            string entryFileName;

            if (Path.IsPathRooted(theEntry.Name))
            {
                string pathToCut = Path.GetPathRoot(theEntry.Name);
                entryFileName = theEntry.Name.Substring(pathToCut.Length);    // Cut off DriveLetter
                entryFileName = Path.Combine(Path.GetDirectoryName(entryFileName), Path.GetFileName(theEntry.Name));
            }
            else
            {
                entryFileName = theEntry.Name;
            }

            string targetName = Path.Combine(targetDir, entryFileName);
            string filepath = Path.GetDirectoryName(Path.GetFullPath(targetName));

            if (!Directory.Exists(filepath))
            {
                try
                {
                    Directory.CreateDirectory(filepath);
                }
                catch
                {
                    return false;
                }
            }

            if (entryFileName.Length > 0)
            {
                using (FileStream outputStream = File.Create(targetName))
                {
                    StreamUtils.Copy(inputStream, outputStream, GetBuffer());
                }
                File.SetLastWriteTime(targetName, theEntry.DateTime);
            }

            return true;
        }

        /// <summary>
        /// One 4096-byte copy buffer, created on first use and reused by every copy, so copies on
        /// one instance must not run at the same time.
        /// </summary>
        byte[] buffer_;
        int bufferSize_ = 4096;

        byte[] GetBuffer()
        {
            if (buffer_ == null)
            {
                buffer_ = new byte[bufferSize_];
            }
            return buffer_;
        }
    }
}
