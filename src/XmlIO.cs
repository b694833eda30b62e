/*
 * Turns a T into XML and back with XmlSerializer, through a file path or through a stream the
 * caller has already opened.
 */
using System.IO;
using System.Xml.Serialization;


namespace Quaravel.Tools {
	public class XmlIO<T> {
		public static T load(string strFile) {
			XmlSerializer xs = new XmlSerializer(typeof(T));
			StreamReader reader = new StreamReader(strFile);
			object output;
			try { output = xs.Deserialize(reader); }
			finally { reader.Close(); }
			return (T)output;
		}
		
		public static void save(string strFile, T objData) {
			XmlSerializer xs = new XmlSerializer(typeof(T));
			// This constructor creates the file or replaces its existing contents.
			StreamWriter writer = new StreamWriter(strFile);
			try { xs.Serialize(writer, objData); }
			finally { writer.Close(); }
		}
		
		/// <summary>
		/// Nothing here closes the stream, so closing it is left to the caller.
		/// </summary>
		public static T load(Stream st) {
			XmlSerializer xs = new XmlSerializer(typeof(T));
			StreamReader reader = new StreamReader(st);
			object output = xs.Deserialize(reader);
			
			return (T)output;
		}
		
		public static void save(Stream st, T objData) {
			XmlSerializer xs = new XmlSerializer(typeof(T));
			StreamWriter writer = new StreamWriter(st);
			xs.Serialize(writer, objData);
		}
	}
}
