// Stand-in for SharePoint 2010's server object model (Microsoft.SharePoint.dll), written from
// DownloadContentKit's calls: only the members that it calls, working on a site described in one
// XML file, whose path the appSetting "SiteFile" of web.config names (see site.xml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPBaseType { GenericList = 0, DocumentLibrary = 1 }

    public enum SPFieldType { Text = 2 }

    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101 }

    // The site file, shared by every SPWeb of the process; read again when it changed since.
    internal static class SiteFile
    {
        private static readonly object sync = new object();
        private static XDocument document;
        private static DateTime written;

        private static string Path
        {
            get { return WebConfigurationManager.AppSettings["SiteFile"]; }
        }

        internal static XElement Root
        {
            get { lock (sync) { return document.Root; } }
        }

        internal static void Refresh()
        {
            lock (sync)
            {
                if (document == null || File.GetLastWriteTimeUtc(Path) != written)
                {
                    document = XDocument.Load(Path);
                    written = File.GetLastWriteTimeUtc(Path);
                }
            }
        }

        internal static void Save()
        {
            lock (sync)
            {
                document.Save(Path);
                written = File.GetLastWriteTimeUtc(Path);
            }
        }
    }

    public class SPContext
    {
        private SPContext(SPSite site)
        {
            Site = site;
            Web = site.OpenWeb();
        }

        public SPSite Site { get; private set; }

        public SPWeb Web { get; private set; }

        public static SPContext Current
        {
            get { return For(HttpContext.Current); }
        }

        // One context a request; the site file is read again when someone changed it.
        internal static SPContext For(HttpContext http)
        {
            SPContext context = (SPContext)http.Items[typeof(SPContext)];
            if (context == null)
            {
                SiteFile.Refresh();
                context = new SPContext(new SPSite(http.Request.Url.GetLeftPart(UriPartial.Authority)));
                http.Items[typeof(SPContext)] = context;
            }
            return context;
        }
    }

    public class SPSite : IDisposable
    {
        /// <summary>
        /// Keeps any URL without looking it up, unlike SharePoint, whose SPSite(string) throws
        /// FileNotFoundException when no site collection is at that URL.
        /// </summary>
        public SPSite(string requestUrl)
        {
            Url = requestUrl.TrimEnd('/');
        }

        public string Url { get; private set; }

        /// <summary>
        /// Has no effect in this stub; in SharePoint it decides whether the platform handles an
        /// access-denied exception within the site collection.
        /// </summary>
        public bool CatchAccessDeniedException { get; set; }

        /// <summary>
        /// Holds only the root web, unlike SharePoint, where AllWebs holds every web of the site
        /// collection.
        /// </summary>
        public SPWeb[] AllWebs
        {
            get { return new[] { OpenWeb() }; }
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(this);
        }

        /// <summary>
        /// Releases nothing here; in SharePoint, disposing an SPSite frees the resources it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site)
        {
            Site = site;
        }

        public SPSite Site { get; private set; }

        public string Url
        {
            get { return Site.Url; }
        }

        // The stand-in site has its root web only.
        public string Name
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Stored and never read: updates succeed here whatever its value, whereas SharePoint
        /// refuses updates during a GET request while it is false.
        /// </summary>
        public bool AllowUnsafeUpdates { get; set; }

        public string WebTemplate
        {
            get { return (string)SiteFile.Root.Attribute("WebTemplate"); }
        }

        public SPUser CurrentUser
        {
            get { return new SPUser((string)SiteFile.Root.Attribute("CurrentUser"), (bool?)SiteFile.Root.Attribute("IsSiteAdmin") == true); }
        }

        public SPListCollection Lists
        {
            get { return new SPListCollection(this); }
        }

        // The list whose root folder the absolute or server-relative URL names.
        public SPList GetList(string strUrl)
        {
            string path = Uri.UnescapeDataString(strUrl.StartsWith("/") ? strUrl : new Uri(strUrl).AbsolutePath).Trim('/');
            SPList list = Lists.Cast<SPList>().FirstOrDefault(l => string.Equals(l.RootFolderUrl, path, StringComparison.OrdinalIgnoreCase));
            if (list == null)
            {
                throw new FileNotFoundException("There is no list at " + strUrl);
            }
            return list;
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SPUser
    {
        internal SPUser(string loginName, bool isSiteAdmin)
        {
            LoginName = loginName;
            IsSiteAdmin = isSiteAdmin;
        }

        public string LoginName { get; private set; }

        public bool IsSiteAdmin { get; private set; }
    }

    public class SPListCollection : IEnumerable
    {
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        private IEnumerable<XElement> Elements
        {
            get { return SiteFile.Root.Elements("List"); }
        }

        public int Count
        {
            get { return Elements.Count(); }
        }

        public SPList this[int index]
        {
            get { return SPList.For(Elements.ElementAt(index)); }
        }

        public SPList this[string strListName]
        {
            get
            {
                XElement list = Elements.FirstOrDefault(e => (string)e.Attribute("Title") == strListName);
                if (list == null)
                {
                    throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
                }
                return SPList.For(list);
            }
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            Guid id = Guid.NewGuid();
            bool library = templateType == SPListTemplateType.DocumentLibrary;
            SiteFile.Root.Add(new XElement("List", new XAttribute("ID", id), new XAttribute("Title", title),
                new XAttribute("Description", description), new XAttribute("Type", library ? SPBaseType.DocumentLibrary : SPBaseType.GenericList),
                new XAttribute("Url", library ? title : "Lists/" + title)));
            SiteFile.Save();
            return id;
        }

        public IEnumerator GetEnumerator()
        {
            return Elements.Select(SPList.For).GetEnumerator();
        }
    }

    public class SPList
    {
        internal readonly XElement Element;

        internal SPList(XElement element)
        {
            Element = element;
        }

        internal static SPList For(XElement element)
        {
            return (string)element.Attribute("Type") == "DocumentLibrary" ? new SPDocumentLibrary(element) : new SPList(element);
        }

        internal string RootFolderUrl
        {
            get { return (string)Element.Attribute("Url"); }
        }

        public string Title
        {
            get { return (string)Element.Attribute("Title"); }
        }

        public SPBaseType BaseType
        {
            get { return (SPBaseType)Enum.Parse(typeof(SPBaseType), (string)Element.Attribute("Type")); }
        }

        public bool OnQuickLaunch
        {
            get { return (bool?)Element.Attribute("OnQuickLaunch") != false; }
            set { Element.SetAttributeValue("OnQuickLaunch", value); }
        }

        public SPFieldCollection Fields
        {
            get { return new SPFieldCollection(Element); }
        }

        public SPView DefaultView
        {
            get { return new SPView(Element); }
        }

        // A library's items are the files in all of its folders, not the folders; a list's are its items.
        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, Element.Descendants(BaseType == SPBaseType.DocumentLibrary ? "File" : "Item")); }
        }

        // Answers <Where><Eq><FieldRef Name='X'/><Value Type='...'>v</Value></Eq></Where>, and orders by ID.
        public SPListItemCollection GetItems(SPQuery query)
        {
            // Only the first Eq is read, and its value is compared as text; other CAML conditions
            // and any OrderBy are ignored, whereas SharePoint evaluates the whole query. Items
            // here come from every folder, while SharePoint's default scope is the list's root
            // folder.
            XElement caml = XElement.Parse("<Query>" + query.Query + "</Query>");
            IEnumerable<XElement> items = Items.Cast<SPListItem>().Select(item => item.Element);
            XElement eq = caml.Descendants("Eq").FirstOrDefault();
            if (eq != null)
            {
                string field = (string)eq.Element("FieldRef").Attribute("Name");
                items = items.Where(e => (string)e.Attribute(field) == eq.Element("Value").Value);
            }
            return new SPListItemCollection(this, items.OrderBy(e => (int)e.Attribute("ID")));
        }

        // Files, folders and list items alike.
        public SPListItem GetItemById(int id)
        {
            XElement item = Element.Descendants().FirstOrDefault(e => (int?)e.Attribute("ID") == id);
            if (item == null)
            {
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            }
            return new SPListItem(this, item);
        }

        public void Update()
        {
            SiteFile.Save();
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(XElement element) : base(element)
        {
        }
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPListItemCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;

        internal SPListItemCollection(SPList list, IEnumerable<XElement> elements)
        {
            this.list = list;
            items = elements.Select(e => new SPListItem(list, e)).ToList();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public SPListItem this[int index]
        {
            get { return items[index]; }
        }

        // The new item joins the list on its Update().
        public SPListItem Add()
        {
            return new SPListItem(list, new XElement("Item"));
        }

        public SPListItem GetItemById(int id)
        {
            return list.GetItemById(id);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class SPListItem
    {
        private readonly SPList list;
        internal readonly XElement Element;

        internal SPListItem(SPList list, XElement element)
        {
            this.list = list;
            Element = element;
        }

        public object this[string fieldName]
        {
            // Every value comes back as a string and a missing field as null, unlike SharePoint,
            // which returns typed values and throws ArgumentException for a field the list lacks.
            get { return (string)Element.Attribute(fieldName); }
            set { Element.SetAttributeValue(fieldName, value); }
        }

        public SPFile File
        {
            get { return Element.Name == "File" ? new SPFile(Element) : null; }
        }

        public SPFolder Folder
        {
            get { return Element.Name == "Folder" ? new SPFolder(Element) : null; }
        }

        public void Update()
        {
            if (Element.Parent == null)
            {
                Element.SetAttributeValue("ID", list.Element.Descendants().Select(e => (int?)e.Attribute("ID") ?? 0).DefaultIfEmpty().Max() + 1);
                list.Element.Add(Element);
            }
            SiteFile.Save();
        }
    }

    public class SPFile
    {
        public enum SPCheckOutStatus { None, ShortTerm, LongTerm, LongTermOffline }

        private readonly XElement element;

        internal SPFile(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return (string)element.Attribute("Name"); }
        }

        public SPUser Author
        {
            get { return new SPUser((string)element.Attribute("Author"), false); }
        }

        public SPCheckOutStatus CheckOutStatus
        {
            get { return (bool?)element.Attribute("CheckedOut") == true ? SPCheckOutStatus.LongTerm : SPCheckOutStatus.None; }
        }

        // The file's contents are the element's text.
        public Stream OpenBinaryStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(element.Value));
        }
    }

    public class SPFolder
    {
        private readonly XElement element;

        internal SPFolder(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return (string)element.Attribute("Name"); }
        }

        public List<SPFile> Files
        {
            get { return element.Elements("File").Select(e => new SPFile(e)).ToList(); }
        }

        public List<SPFolder> SubFolders
        {
            get { return element.Elements("Folder").Select(e => new SPFolder(e)).ToList(); }
        }
    }

    public class SPField
    {
        internal readonly XElement Element;

        internal SPField(XElement element)
        {
            Element = element;
        }

        public string InternalName
        {
            get { return (string)Element.Attribute("Name"); }
        }
    }

    public class SPFieldCollection
    {
        private readonly XElement list;

        internal SPFieldCollection(XElement list)
        {
            this.list = list;
        }

        public bool ContainsField(string strName)
        {
            return GetField(strName) != null;
        }

        public SPField GetField(string strName)
        {
            XElement field = list.Elements("Field").FirstOrDefault(e => (string)e.Attribute("Name") == strName);
            return field == null ? null : new SPField(field);
        }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            // Changes the XML only, which is written by a later Save such as SPList.Update, and
            // returns the display name as the internal name; SharePoint commits the field at once
            // and encodes characters such as spaces in the internal name.
            list.Add(new XElement("Field", new XAttribute("Name", strDisplayName), new XAttribute("Type", type), new XAttribute("Required", bRequired)));
            return strDisplayName;
        }

        public string Add(SPField field)
        {
            list.Add(new XElement(field.Element));
            return field.InternalName;
        }
    }

    // The default view of a list: the fields that it shows stand in the list as ViewField elements.
    public class SPView
    {
        private readonly XElement list;

        internal SPView(XElement list)
        {
            this.list = list;
        }

        public SPViewFieldCollection ViewFields
        {
            get { return new SPViewFieldCollection(list); }
        }

        public void Update()
        {
            SiteFile.Save();
        }
    }

    public class SPViewFieldCollection
    {
        private readonly XElement list;

        internal SPViewFieldCollection(XElement list)
        {
            this.list = list;
        }

        public void Add(string strField)
        {
            list.Add(new XElement("ViewField", new XAttribute("Name", strField)));
        }
    }
}
