/*
 * Maps file extensions to MIME types. The constructor loads the table once from an XML resource
 * embedded with the program. MimeTypeByFileName looks up a file's extension there and answers
 * DefaultMimeType when nothing matches.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using System.Collections;
using System.Resources;

namespace elritor
{
	public class MimeTypes
	{
		private System.Collections.Hashtable mappings;

		public string DefaultMimeType = "application/octet-stream";

		public MimeTypes()
		{
			mappings= new System.Collections.Hashtable();

			try
			{
				System.Resources.ResourceManager res = 
				new System.Resources.ResourceManager(typeof(elritor.TransferList)); 

				// The resource is read as bytes and decoded as ASCII before parsing. Any failure
				// while loading or parsing is logged and leaves the table with whatever was added
				// so far.
				byte[] bts = (byte[])res.GetObject("mimes");
				string sXmlMStr = Encoding.ASCII.GetString(bts);

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(sXmlMStr);

				System.Xml.XmlNode rt = SF_utils.getSon(doc, "mime-types");

				for(System.Xml.XmlNode mm = SF_utils.getSon(rt, "mime-mapping"); 
				mm != null; 
				mm = SF_utils.getSibling(mm, "mime-mapping"))
				{
					// read all mimes to hastable
					string sExt = SF_utils.getSonInnerText(mm, "extension");
					string sMime = SF_utils.getSonInnerText(mm, "mime-type");
					try
					{
						// Hashtable.Add throws on a repeated extension, so the first mapping for
						// an extension wins.
						mappings.Add(sExt, sMime);
					}
					catch
					{
						//didn't make it to Dictionary, it's okay
					}
				}
			}
			catch(Exception ex)
			{
				SymphonyMain.DebugWindow.AddDebug("mm " + ex.GetType().Name, ex.Message);
			}
		}
		
		public string MimeTypeByFileName(string filename)
		{
			try
			{
				string ext = Path.GetExtension(filename);
				// Strips the leading dot, so "a.jpg" gives "jpg". With no extension GetExtension
				// yields an empty string, Substring throws and the catch returns the default.
				// Lookups are case-sensitive.
				ext = ext.Substring(1);
				string mime= (string)mappings[ext];
				
				if(mime == null)
					return DefaultMimeType;
				else
					return mime;
			}
			catch
			{
				return DefaultMimeType;
			}
		}

	}
}
