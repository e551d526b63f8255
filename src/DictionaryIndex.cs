/*
 * XML serialization shapes: a textCollection root holding a texts list of text entries, each with
 * an original attribute and one string per language.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

public class Word
{
    [XmlAttributeAttribute("original")]
    public string original;
    public string English;
    public string French;
    public string Italian;
    public string German;
    public string Spanish;
    public string Japanese;
}

[XmlRoot("textCollection")]
public class DictionaryIndex {

    [XmlArray("texts"), XmlArrayItem("text")]
    public List<Word> words = new List<Word>();
}
