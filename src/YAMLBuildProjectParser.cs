/*
 * Rewrites a CI configuration file in the folder that holds the project's Assets folder so that
 * its variables section carries a given bundle ID. SetBundleID deserializes the whole file into
 * dictionaries with YamlDotNet. It replaces one entry in the variables mapping and serializes the
 * result back over the file. The two search helpers look for a scalar with a given name in a YAML
 * mapping or sequence.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;using System.Text;
using UnityEngine;
using YamlDotNet.RepresentationModel;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

public class YAMLBuildProjectParser
{
	private static string          GetPathYAML()
	{
		string path = Application.dataPath;
		// dataPath ends in the Assets folder, so its parent directory is the project root.
		path     = Path.GetDirectoryName(path);
		path    += "/.gitlab-ci.yml";
		Debug.Log(path);
		return path;
	}
	
	public static void SetBundleID(string BUNDLE_ID)
	{
		string path   = YAMLBuildProjectParser.GetPathYAML();
		string fileIN = File.ReadAllText(path);
		Debug.LogFormat("{0}", fileIN);
		
		StringReader     sReader = new StringReader(fileIN);
		var              stream  = new YamlStream();
		stream.Load(sReader);
		
		var deserializer = new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build();
		Dictionary <string, object> d;
		using (var reader = File.OpenText(path))
		{
			d = deserializer.Deserialize<Dictionary<string, object>>(reader);
		}
		
		// A top-level variables key holding a mapping is required, or the lookup or cast throws;
		// nested mappings deserialize with object keys, hence this dictionary type.
		Dictionary <object, object> variables = (Dictionary<object, object>)d["variables"];
		variables["BUNDLE_ID"] = BUNDLE_ID;
		d["variables"]   = variables;
		
		var       builder         = new StringBuilder();
		var       writer          = new StringWriter(builder);
		var       serializer      = new SerializerBuilder().Build();
		serializer.Serialize(writer,  d);
		// Opening with append set to false replaces the whole file, and YAML comments do not
		// survive the dictionary round trip.
		using (StreamWriter sw      = new StreamWriter(path, false))
		{
			sw.WriteLine(writer);
		}
	}
	
	static YamlNode FindNodeWithName(YamlMappingNode mapping, string Name)
	{
		var firstJob = mapping.Children.FirstOrDefault(pair =>
		{
			var key = ((YamlScalarNode)pair.Key).Value;
			Debug.Log(key);
			return key == Name;
		});
		// FirstOrDefault yields a default pair when nothing matches, so the result is then null;
		// every key must be a scalar or the cast throws.
		return firstJob.Key;
	}
	static YamlNode FindNodeWithNameInSequence(YamlSequenceNode sequence, string Name)
	{
		var firstJob = sequence.Children.FirstOrDefault(node =>
		{
			var key = ((YamlScalarNode)node).Value;
			Debug.Log(key);
			return key == Name;
		});
		return firstJob;
	}
}


/// <summary>
/// A typed shape for a variables section whose entries are mappings from string to string.
/// </summary>
public class BuildData
{
	public   Dictionary <string, Dictionary <string, string>> variables { get; set; }
}
