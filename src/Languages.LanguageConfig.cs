/*
 * Holds translated phrases in a case-insensitive table keyed by phrase name, loads them from an
 * XML file of Language/Phrase/Name/Text elements, and writes the same layout back with
 * BuildToFile. Load and save errors go to the debug window instead of propagating, so a failed
 * load leaves whatever phrases were read before the failure.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Text;
using System.Web;

namespace elritor
{
	public class LanguageConfig
	{
		private Hashtable phrases;
		public string LangName = "None";

		public LanguageConfig()
		{
			this.phrases = new Hashtable();
		}

		public LanguageConfig(string filename)
		{
			try
			{				
				phrases = new Hashtable();

				XmlDocument doc = new XmlDocument();
				// With no resolver, the loader does not fetch external DTDs or entities that the
				// file refers to.
				doc.XmlResolver = null;
				doc.Load(filename);
				XmlNode head = SF_utils.getSon(doc, "Language");

				for (XmlNode it = SF_utils.getSon(head,"Phrase");it != null; it = SF_utils.getSibling(it,"Phrase"))
				{
					string key = SF_utils.getSonInnerTextHandleBR(it,"Name");
					string text = SF_utils.getSonInnerTextHandleBR(it,"Text");

					// Stored through the indexer, upper-cased as it looks them up; a repeated name
					// keeps its last text.
					this[key] = text;
				}
			}
			catch(Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
			}
		}

		/// <summary>
		/// Keys are upper-cased on both set and get, so "Menu File" and "menu file" share one
		/// entry; a null key is ignored on set, and a null key or unknown name reads as null.
		/// </summary>
		public string this[string key]
		{
			set
			{
				if (key!=null)
					phrases[key.ToUpper()] = value;
			}
			get
			{
				if (key==null)
					return null;
				return (string)phrases[key.ToUpper()];
			}
		}

		public void BuildToFile(string filename)
		{
			try
			{
				XmlTextWriter writer = new System.Xml.XmlTextWriter(filename,Encoding.Unicode);
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.Indentation = 2;
				writer.IndentChar = ' ';

				writer.WriteStartDocument();
				writer.WriteStartElement("Language");
				writer.WriteAttributeString("name",LangName);

				// Names are written in their upper-cased stored form and in the hash table's
				// order, not the order they were added.
				foreach(string key in phrases.Keys)
				{
					writer.WriteStartElement("Phrase");
					writer.WriteElementString("Name",key);
					writer.WriteElementString("Text",(string)phrases[key]);
					writer.WriteEndElement();
				}
				
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();
			}
			catch(Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
			}
		}
	}
}
