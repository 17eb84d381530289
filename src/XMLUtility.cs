/*
 * Converts objects to and from XML strings with XmlSerializer, entirely in memory. Every read goes
 * through an XmlTextReader with no resolver, so external resources referenced by the document are
 * not loaded. That reader keeps only significant whitespace and normalizes line endings and
 * attribute values.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class XMLUtility
{
	public static string ToXML(object obj)
	{
		StringWriter stringWrite = new StringWriter();
		// The runtime type is used, so a derived object writes its own fields; a null obj throws
		// here.
		XmlSerializer sr = new XmlSerializer(obj.GetType());
		sr.Serialize(stringWrite, obj);
		return stringWrite.ToString();
	}

	public static object FromXML(System.Type type, string xmlText)
	{
		StringReader stringReader = new StringReader(xmlText);
		XmlSerializer sr = new XmlSerializer(type);
		return sr.Deserialize(CreateSafeReader(stringReader));
	}

	public static T StructFromXML<T>(string xml)
	{
		var stringReader = new StringReader(xml);
		var serializer = new XmlSerializer(typeof(T));
		// A direct cast, so this overload also works for value types, which the class-constrained
		// FromXML<T> cannot take.
		return (T) serializer.Deserialize(CreateSafeReader(stringReader));
	}

	public static T FromXML<T>(string xmlText) where T : class
	{
		StringReader stringReader = new StringReader(xmlText);
		var serializer = new XmlSerializer(typeof(T));
		return serializer.Deserialize(CreateSafeReader(stringReader)) as T;
	}

	private static XmlTextReader CreateSafeReader(TextReader textReader)
	{
		return new XmlTextReader(textReader)
		{
			WhitespaceHandling = WhitespaceHandling.Significant,
			Normalization = true,
			XmlResolver = null
		};
	}
}
