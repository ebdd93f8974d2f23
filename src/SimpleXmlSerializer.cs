/*
 * Deserializes a string with the given XmlSerializer, casting the result to T; the reader is
 * disposed afterwards.
 */
using System.IO;
using System.Xml.Serialization;

public class SimpleXmlSerializer
{
    public T LoadFromString<T>(string text, XmlSerializer serializer)
    {
        using (StringReader reader = new StringReader(text))
        {
            return (T)serializer.Deserialize(reader);
        }
    }
}
