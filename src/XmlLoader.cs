/*
 * Loads a text asset from Resources by path and deserializes its XML into an object of type T.
 */
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
 
public static class XmlLoader
{
    public static T LoadXmlAsObject<T>(string path)
    {
        T xmlLoadedObj = default(T);
 
        // A path with no matching asset yields null here, and reading its text below then throws.
        TextAsset xmlFile = Resources.Load<TextAsset>(path);
 
        XmlSerializer serializer = new XmlSerializer(typeof(T));
 
        using (StringReader reader = new StringReader(xmlFile.text))
        {
            xmlLoadedObj = (T)serializer.Deserialize(reader);
        }
 
        return xmlLoadedObj;
    }
}
