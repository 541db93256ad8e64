using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

#if UNITY_EDITOR
         
public class ApplicationNameXMLParser
{
	// set Default path
	public const string stringsPath = "Plugins/Android/res/values{0}/strings.xml";

	public ApplicationNameXMLParser()
	{	
	}

	public static string GetNameToField(SystemLanguage lang)
	{  
		XmlNode node = GetAppNameNode(lang);
		if (node != null) 
		{
			return node.InnerText;
		}
		return string.Empty;
	}

	public static void SetNameToXml(SystemLanguage lang ,string NameValue)
	{
		XmlNode node = GetAppNameNode(lang);
		if (node != null) 
		{
			node.InnerText = NameValue;
			node.OwnerDocument.Save(GetPathOnApplicationNameXML(lang));
		}
	}

	public static string GetPathOnApplicationNameXML(SystemLanguage lang)
	{
		string currentLang= string.Empty;
		// The folder takes the language's ISO code (German is "de"); a language with no culture of
		// that name keeps the first two letters of its name.
		CultureInfo culture = CultureInfo.GetCultures (CultureTypes.NeutralCultures).FirstOrDefault (c => c.EnglishName == lang.ToString ());
		if(lang != SystemLanguage.English)
		currentLang = "-"+(culture != null ? culture.TwoLetterISOLanguageName : lang.ToString ().Substring (0, 2).ToLower ());

		string path = string.Format (stringsPath, currentLang);
		path = System.IO.Path.Combine (Application.dataPath, path);		
    
		Directory.CreateDirectory (Path.GetDirectoryName (path));

		if(!File.Exists (path))
		{
			Debug.LogError("File NotFound");	
					
			return null;
		}	
    	return path;
	}

	public static XmlDocument GetApplicationNameOnXml(SystemLanguage lang )
	{
      string path = GetPathOnApplicationNameXML(lang);
      if (path == null)
        return null;
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(path);
      return doc;
	}

	/// <summary>
	/// Получение  файла Appname по строчкам 
	/// </summary>
	/// <param name="lang">Language of the strings file</param>
	/// <returns>node contatins text app_name</returns>
	public static XmlNode GetAppNameNode(SystemLanguage lang )
	{
		XmlDocument doc = GetApplicationNameOnXml (lang);
		if (doc == null)
			return null;
			
		XmlElement root = doc.DocumentElement;     
		
		XmlNodeList resourceBlock = root.GetElementsByTagName ("string");
		XmlNode node = FindNodeWithPairAttributeNameValue (resourceBlock, "name", "app_name");
		return node;
	}	  

	public static XmlNode FindNodeWithPairAttributeNameValue(XmlNodeList NodeCollection, string AttributeName, string AttributesValue)
	{
		foreach (XmlNode node in NodeCollection) 
		{
			if(node.Attributes.Count == 0)
			   return null;

			IEnumerable<XmlAttribute> xmlAttributes = node.Attributes.Cast<XmlAttribute>();

			if (xmlAttributes.FirstOrDefault (a => a.Name == AttributeName && a.Value == AttributesValue) != null) 
			{
				return node;				
			}			
		}  
		return null;
	}
}

#endif
