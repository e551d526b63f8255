/*
 * Holds translation tables and two character whitelists as static state shared by every caller.
 * PrepareDictionaries must run first: it deserializes 31 XML text assets into indexes. Translate
 * then looks a phrase up in the slot picked by its first letter, or in a random jeer or cheer
 * slot, and returns the text for the current language. ChangeLanguage switches that language,
 * marks the system initialized and makes every active LocalizedText and LocalizedImage redraw. The
 * character lists back RemoveUnknownCharacters and IsJapanese, which filter or classify strings by
 * membership.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

public class LocalizationDictionary
{
	/// <summary>
	/// C# runs this once, before the first use of any static member, so both lists are filled
	/// before RemoveUnknownCharacters or IsJapanese read them. Callers only ask Contains, so the
	/// order of entries does not matter.
	/// </summary>
	static LocalizationDictionary()
	{
		// Default set: ASCII punctuation, digits and both Latin alphabets. Characters missing from
		// it, such as '~', an apostrophe or a newline, fail the check and become '?' in
		// RemoveUnknownCharacters when japanese is false.
		allowedCharacters = new List<char>();
		allowedCharacters.Add('!');
		allowedCharacters.Add('"');
		allowedCharacters.Add('#');
		allowedCharacters.Add('$');
		allowedCharacters.Add('%');
		allowedCharacters.Add('&');
		allowedCharacters.Add('(');
		allowedCharacters.Add(')');
		allowedCharacters.Add('*');
		allowedCharacters.Add('+');
		allowedCharacters.Add(',');
		allowedCharacters.Add('-');
		allowedCharacters.Add('.');
		allowedCharacters.Add('/');
		allowedCharacters.Add('0');
		allowedCharacters.Add('1');
		allowedCharacters.Add('2');
		allowedCharacters.Add('3');
		allowedCharacters.Add('4');
		allowedCharacters.Add('5');
		allowedCharacters.Add('6');
		allowedCharacters.Add('7');
		allowedCharacters.Add('8');
		allowedCharacters.Add('9');
		allowedCharacters.Add(':');
		allowedCharacters.Add(';');
		allowedCharacters.Add('<');
		allowedCharacters.Add('=');
		allowedCharacters.Add('>');
		allowedCharacters.Add('?');
		allowedCharacters.Add('@');
		allowedCharacters.Add('a');
		allowedCharacters.Add('b');
		allowedCharacters.Add('c');
		allowedCharacters.Add('d');
		allowedCharacters.Add('e');
		allowedCharacters.Add('f');
		allowedCharacters.Add('g');
		allowedCharacters.Add('h');
		allowedCharacters.Add('i');
		allowedCharacters.Add('j');
		allowedCharacters.Add('k');
		allowedCharacters.Add('l');
		allowedCharacters.Add('m');
		allowedCharacters.Add('n');
		allowedCharacters.Add('o');
		allowedCharacters.Add('p');
		allowedCharacters.Add('q');
		allowedCharacters.Add('r');
		allowedCharacters.Add('s');
		allowedCharacters.Add('t');
		allowedCharacters.Add('u');
		allowedCharacters.Add('v');
		allowedCharacters.Add('w');
		allowedCharacters.Add('x');
		allowedCharacters.Add('y');
		allowedCharacters.Add('z');
		allowedCharacters.Add('A');
		allowedCharacters.Add('B');
		allowedCharacters.Add('C');
		allowedCharacters.Add('D');
		allowedCharacters.Add('E');
		allowedCharacters.Add('F');
		allowedCharacters.Add('G');
		allowedCharacters.Add('H');
		allowedCharacters.Add('I');
		allowedCharacters.Add('J');
		allowedCharacters.Add('K');
		allowedCharacters.Add('L');
		allowedCharacters.Add('M');
		allowedCharacters.Add('N');
		allowedCharacters.Add('O');
		allowedCharacters.Add('P');
		allowedCharacters.Add('Q');
		allowedCharacters.Add('R');
		allowedCharacters.Add('S');
		allowedCharacters.Add('T');
		allowedCharacters.Add('U');
		allowedCharacters.Add('V');
		allowedCharacters.Add('W');
		allowedCharacters.Add('X');
		allowedCharacters.Add('Y');
		allowedCharacters.Add('Z');

		// Latin-1 symbols, accented letters and typographic marks follow; these pass the filter in
		// non-Japanese text.
		allowedCharacters.Add('[');
		allowedCharacters.Add(']');
		allowedCharacters.Add('^');
		allowedCharacters.Add('_');
		allowedCharacters.Add('¡');
		allowedCharacters.Add('¢');
		allowedCharacters.Add('£');
		allowedCharacters.Add('¤');
		allowedCharacters.Add('¥');
		allowedCharacters.Add('¦');
		allowedCharacters.Add('§');
		allowedCharacters.Add('¨');
		allowedCharacters.Add('©');
		allowedCharacters.Add('«');
		allowedCharacters.Add('­');
		allowedCharacters.Add('®');
		allowedCharacters.Add('¯');
		allowedCharacters.Add('°');
		allowedCharacters.Add('±');
		allowedCharacters.Add('²');
		allowedCharacters.Add('³');
		allowedCharacters.Add('´');
		allowedCharacters.Add('µ');
		allowedCharacters.Add('¶');
		allowedCharacters.Add('•');
		allowedCharacters.Add('¸');
		allowedCharacters.Add('¹');
		allowedCharacters.Add('»');
		allowedCharacters.Add('¼');
		allowedCharacters.Add('½');
		allowedCharacters.Add('¾');
		allowedCharacters.Add('¿');
		allowedCharacters.Add('À');
		allowedCharacters.Add('Á');
		allowedCharacters.Add('Â');
		allowedCharacters.Add('Ã');
		allowedCharacters.Add('Ä');
		allowedCharacters.Add('Å');
		allowedCharacters.Add('Æ');
		allowedCharacters.Add('Ç');
		allowedCharacters.Add('È');
		allowedCharacters.Add('É');
		allowedCharacters.Add('Ê');
		allowedCharacters.Add('Ë');
		allowedCharacters.Add('Ì');
		allowedCharacters.Add('Í');
		allowedCharacters.Add('Î');
		allowedCharacters.Add('Ï');
		allowedCharacters.Add('Ð');
		allowedCharacters.Add('Ñ');
		allowedCharacters.Add('Ò');
		allowedCharacters.Add('Ó');
		allowedCharacters.Add('Ô');
		allowedCharacters.Add('Õ');
		allowedCharacters.Add('Ö');
		allowedCharacters.Add('×');
		allowedCharacters.Add('Ø');
		allowedCharacters.Add('Ù');
		allowedCharacters.Add('Ú');
		allowedCharacters.Add('Û');
		allowedCharacters.Add('Ü');
		allowedCharacters.Add('Ý');
		allowedCharacters.Add('Þ');
		allowedCharacters.Add('ß');
		allowedCharacters.Add('à');
		allowedCharacters.Add('á');
		allowedCharacters.Add('â');
		allowedCharacters.Add('ã');
		allowedCharacters.Add('ä');
		allowedCharacters.Add('å');
		allowedCharacters.Add('æ');
		allowedCharacters.Add('ç');
		allowedCharacters.Add('è');
		allowedCharacters.Add('é');
		allowedCharacters.Add('ê');
		allowedCharacters.Add('ë');
		allowedCharacters.Add('ì');
		allowedCharacters.Add('í');
		allowedCharacters.Add('î');
		allowedCharacters.Add('ï');
		allowedCharacters.Add('ð');
		allowedCharacters.Add('ñ');
		allowedCharacters.Add('ò');
		allowedCharacters.Add('ó');
		allowedCharacters.Add('ô');
		allowedCharacters.Add('õ');
		allowedCharacters.Add('ö');
		allowedCharacters.Add('÷');
		allowedCharacters.Add('ø');
		allowedCharacters.Add('ù');
		allowedCharacters.Add('ú');
		allowedCharacters.Add('û');
		allowedCharacters.Add('ü');
		allowedCharacters.Add('ý');
		allowedCharacters.Add('þ');
		allowedCharacters.Add('ÿ');
		allowedCharacters.Add('ı');
		allowedCharacters.Add('Ł');
		allowedCharacters.Add('ł');
		allowedCharacters.Add('Œ');
		allowedCharacters.Add('œ');
		allowedCharacters.Add('Š');
		allowedCharacters.Add('š');
		allowedCharacters.Add('Ÿ');
		allowedCharacters.Add('Ž');
		allowedCharacters.Add('ž');
		allowedCharacters.Add('ƒ');
		allowedCharacters.Add('ˆ');
		allowedCharacters.Add('ˇ');
		allowedCharacters.Add('ˉ');
		allowedCharacters.Add('˙');
		allowedCharacters.Add('˚');
		allowedCharacters.Add('˜');
		allowedCharacters.Add('μ');
		allowedCharacters.Add('–');
		allowedCharacters.Add('—');
		allowedCharacters.Add('‘');
		allowedCharacters.Add('’');
		allowedCharacters.Add('‚');
		allowedCharacters.Add('“');
		allowedCharacters.Add('”');
		allowedCharacters.Add('„');
		allowedCharacters.Add('†');
		allowedCharacters.Add('‡');
		allowedCharacters.Add('•');
		allowedCharacters.Add('…');
		allowedCharacters.Add('‰');
		allowedCharacters.Add('‹');
		allowedCharacters.Add('›');
		allowedCharacters.Add('™');
		allowedCharacters.Add('∕');
		allowedCharacters.Add(' ');
		allowedCharacters.Add(' ');
		allowedCharacters.Add(' ');

		// Set used when japanese is true. It repeats most of the first list and adds kana, so
		// Latin text inside a Japanese string still passes. No kanji are listed, so
		// RemoveUnknownCharacters turns every kanji into '?'.
		allowedCharactersJp = new List<char>();
		allowedCharactersJp.Add('!');
        allowedCharactersJp.Add('"');
		allowedCharactersJp.Add('#');
		allowedCharactersJp.Add('$');
		allowedCharactersJp.Add('%');
		allowedCharactersJp.Add('&');
		allowedCharactersJp.Add('(');
		allowedCharactersJp.Add(')');
		allowedCharactersJp.Add('*');
		allowedCharactersJp.Add('+');
		allowedCharactersJp.Add(',');
		allowedCharactersJp.Add('-');
		allowedCharactersJp.Add('.');
		allowedCharactersJp.Add('/');
		allowedCharactersJp.Add('0');
		allowedCharactersJp.Add('1');
		allowedCharactersJp.Add('2');
		allowedCharactersJp.Add('3');
		allowedCharactersJp.Add('4');
		allowedCharactersJp.Add('5');
		allowedCharactersJp.Add('6');
		allowedCharactersJp.Add('7');
		allowedCharactersJp.Add('8');
		allowedCharactersJp.Add('9');
		allowedCharactersJp.Add(':');
		allowedCharactersJp.Add(';');
		allowedCharactersJp.Add('<');
		allowedCharactersJp.Add('=');
		allowedCharactersJp.Add('>');
		allowedCharactersJp.Add('?');
		allowedCharactersJp.Add('@');

		allowedCharactersJp.Add('a');
		allowedCharactersJp.Add('b');
		allowedCharactersJp.Add('c');
		allowedCharactersJp.Add('d');
		allowedCharactersJp.Add('e');
		allowedCharactersJp.Add('f');
		allowedCharactersJp.Add('g');
		allowedCharactersJp.Add('h');
		allowedCharactersJp.Add('i');
		allowedCharactersJp.Add('j');
		allowedCharactersJp.Add('k');
		allowedCharactersJp.Add('l');
		allowedCharactersJp.Add('m');
		allowedCharactersJp.Add('n');
		allowedCharactersJp.Add('o');
		allowedCharactersJp.Add('p');
		allowedCharactersJp.Add('q');
		allowedCharactersJp.Add('r');
		allowedCharactersJp.Add('s');
		allowedCharactersJp.Add('t');
		allowedCharactersJp.Add('u');
		allowedCharactersJp.Add('v');
		allowedCharactersJp.Add('w');
		allowedCharactersJp.Add('x');
		allowedCharactersJp.Add('y');
		allowedCharactersJp.Add('z');

		allowedCharactersJp.Add('A');
		allowedCharactersJp.Add('B');
		allowedCharactersJp.Add('C');
		allowedCharactersJp.Add('D');
		allowedCharactersJp.Add('E');
		allowedCharactersJp.Add('F');
		allowedCharactersJp.Add('G');
		allowedCharactersJp.Add('H');
		allowedCharactersJp.Add('I');
		allowedCharactersJp.Add('J');
		allowedCharactersJp.Add('K');
		allowedCharactersJp.Add('L');
		allowedCharactersJp.Add('M');
		allowedCharactersJp.Add('N');
		allowedCharactersJp.Add('O');
		allowedCharactersJp.Add('P');
		allowedCharactersJp.Add('Q');
		allowedCharactersJp.Add('R');
		allowedCharactersJp.Add('S');
		allowedCharactersJp.Add('T');
		allowedCharactersJp.Add('U');
		allowedCharactersJp.Add('V');
		allowedCharactersJp.Add('W');
		allowedCharactersJp.Add('X');
		allowedCharactersJp.Add('Y');
		allowedCharactersJp.Add('Z');
		allowedCharactersJp.Add('[');
		allowedCharactersJp.Add(']');
		allowedCharactersJp.Add('^');
		allowedCharactersJp.Add('_');

		allowedCharactersJp.Add('¡');
		allowedCharactersJp.Add('¢');
		allowedCharactersJp.Add('£');
		allowedCharactersJp.Add('¤');
		allowedCharactersJp.Add('¥');
		allowedCharactersJp.Add('¦');
		allowedCharactersJp.Add('§');
		allowedCharactersJp.Add('¨');
		allowedCharactersJp.Add(' ');
		allowedCharactersJp.Add('«');
		allowedCharactersJp.Add('¬');
		allowedCharactersJp.Add(' ');
		allowedCharactersJp.Add('¯');
		allowedCharactersJp.Add('°');
		allowedCharactersJp.Add('±');
		allowedCharactersJp.Add('²');
		allowedCharactersJp.Add('³');
		allowedCharactersJp.Add('´');
		allowedCharactersJp.Add('µ');
		allowedCharactersJp.Add('¶');
		allowedCharactersJp.Add('•');
		allowedCharactersJp.Add('¸');
		allowedCharactersJp.Add('¹');
		allowedCharactersJp.Add('»');
		allowedCharactersJp.Add('¼');
		allowedCharactersJp.Add('½');
		allowedCharactersJp.Add('¾');
		allowedCharactersJp.Add('¿');
		allowedCharactersJp.Add('À');
		allowedCharactersJp.Add('Á');
		allowedCharactersJp.Add('Â');
		allowedCharactersJp.Add('Ã');
		allowedCharactersJp.Add('Ä');
		allowedCharactersJp.Add('Å');
		allowedCharactersJp.Add('Æ');
		allowedCharactersJp.Add('Ç');
		allowedCharactersJp.Add('È');
		allowedCharactersJp.Add('É');
		allowedCharactersJp.Add('Ê');
		allowedCharactersJp.Add('Ë');
		allowedCharactersJp.Add('Ì');
		allowedCharactersJp.Add('Í');
		allowedCharactersJp.Add('Î');
		allowedCharactersJp.Add('Ï');
		allowedCharactersJp.Add('Ð');
		allowedCharactersJp.Add('Ñ');
		allowedCharactersJp.Add('Ò');
		allowedCharactersJp.Add('Ó');
		allowedCharactersJp.Add('Ô');
		allowedCharactersJp.Add('Õ');
		allowedCharactersJp.Add('Ö');
		allowedCharactersJp.Add('×');
		allowedCharactersJp.Add('Ø');
		allowedCharactersJp.Add('Ù');
		allowedCharactersJp.Add('Ú');
		allowedCharactersJp.Add('Û');
		allowedCharactersJp.Add('Ü');
		allowedCharactersJp.Add('Ý');
		allowedCharactersJp.Add('Þ');
		allowedCharactersJp.Add('ß');
		allowedCharactersJp.Add('à');
		allowedCharactersJp.Add('á');
		allowedCharactersJp.Add('â');
		allowedCharactersJp.Add('ã');
		allowedCharactersJp.Add('ä');
		allowedCharactersJp.Add('å');
		allowedCharactersJp.Add('æ');
		allowedCharactersJp.Add('ç');
		allowedCharactersJp.Add('è');
		allowedCharactersJp.Add('é');
		allowedCharactersJp.Add('ê');
		allowedCharactersJp.Add('ë');
		allowedCharactersJp.Add('ì');
		allowedCharactersJp.Add('í');
		allowedCharactersJp.Add('î');
		allowedCharactersJp.Add('ï');
		allowedCharactersJp.Add('ð');
		allowedCharactersJp.Add('ñ');
		allowedCharactersJp.Add('ò');
		allowedCharactersJp.Add('ó');
		allowedCharactersJp.Add('ô');
		allowedCharactersJp.Add('õ');
		allowedCharactersJp.Add('ö');
		allowedCharactersJp.Add('÷');
		allowedCharactersJp.Add('ø');
		allowedCharactersJp.Add('ù');
		allowedCharactersJp.Add('ú');
		allowedCharactersJp.Add('û');
		allowedCharactersJp.Add('ü');
		allowedCharactersJp.Add('ý');
		allowedCharactersJp.Add('þ');
		allowedCharactersJp.Add('ÿ');
		allowedCharactersJp.Add('ı');
		allowedCharactersJp.Add('Ł');
		allowedCharactersJp.Add('ł');
		allowedCharactersJp.Add('Œ');
		allowedCharactersJp.Add('œ');
		allowedCharactersJp.Add('Š');
		allowedCharactersJp.Add('š');
		allowedCharactersJp.Add('Ÿ');
		allowedCharactersJp.Add('Ž');
		allowedCharactersJp.Add('ž');
		allowedCharactersJp.Add('ƒ');
		allowedCharactersJp.Add('ˆ');
		allowedCharactersJp.Add('ˇ');
		allowedCharactersJp.Add('ˉ');
		allowedCharactersJp.Add('˙');
		allowedCharactersJp.Add('˚');
		allowedCharactersJp.Add('˜');
		allowedCharactersJp.Add('μ');
		allowedCharactersJp.Add('–');
		allowedCharactersJp.Add('—');
		allowedCharactersJp.Add('‘');
		allowedCharactersJp.Add('’');
		allowedCharactersJp.Add('‚');
		allowedCharactersJp.Add('“');
		allowedCharactersJp.Add('”');
		allowedCharactersJp.Add('„');
		allowedCharactersJp.Add('†');
		allowedCharactersJp.Add('‡');
		allowedCharactersJp.Add('•');
		allowedCharactersJp.Add('…');
		allowedCharactersJp.Add('‰');
		allowedCharactersJp.Add('‹');
		allowedCharactersJp.Add('›');
		allowedCharactersJp.Add(' ');
		allowedCharactersJp.Add('∕');
		// Hiragana, including the small, voiced and semi-voiced forms.
		allowedCharactersJp.Add('ぁ');
		allowedCharactersJp.Add('あ');
		allowedCharactersJp.Add('ぃ');
		allowedCharactersJp.Add('い');
		allowedCharactersJp.Add('ぅ');
		allowedCharactersJp.Add('う');
		allowedCharactersJp.Add('ぇ');
		allowedCharactersJp.Add('え');
		allowedCharactersJp.Add('ぉ');
		allowedCharactersJp.Add('お');
		allowedCharactersJp.Add('か');
		allowedCharactersJp.Add('が');
		allowedCharactersJp.Add('き');
		allowedCharactersJp.Add('ぎ');
		allowedCharactersJp.Add('く');
		allowedCharactersJp.Add('ぐ');
		allowedCharactersJp.Add('け');
		allowedCharactersJp.Add('げ');
		allowedCharactersJp.Add('こ');
		allowedCharactersJp.Add('ご');
		allowedCharactersJp.Add('さ');
		allowedCharactersJp.Add('ざ');
		allowedCharactersJp.Add('し');
		allowedCharactersJp.Add('じ');
		allowedCharactersJp.Add('す');
		allowedCharactersJp.Add('ず');
		allowedCharactersJp.Add('せ');
		allowedCharactersJp.Add('ぜ');
		allowedCharactersJp.Add('そ');
		allowedCharactersJp.Add('ぞ');
		allowedCharactersJp.Add('た');
		allowedCharactersJp.Add('だ');
		allowedCharactersJp.Add('ち');
		allowedCharactersJp.Add('ぢ');
		allowedCharactersJp.Add('っ');
		allowedCharactersJp.Add('つ');
		allowedCharactersJp.Add('づ');
		allowedCharactersJp.Add('て');
		allowedCharactersJp.Add('で');
		allowedCharactersJp.Add('と');
		allowedCharactersJp.Add('ど');
		allowedCharactersJp.Add('な');
		allowedCharactersJp.Add('に');
		allowedCharactersJp.Add('ぬ');
		allowedCharactersJp.Add('ね');
		allowedCharactersJp.Add('の');
		allowedCharactersJp.Add('は');
		allowedCharactersJp.Add('ば');
		allowedCharactersJp.Add('ぱ');
		allowedCharactersJp.Add('ひ');
		allowedCharactersJp.Add('び');
		allowedCharactersJp.Add('ぴ');
		allowedCharactersJp.Add('ふ');
		allowedCharactersJp.Add('ぶ');
		allowedCharactersJp.Add('ぷ');
		allowedCharactersJp.Add('へ');
		allowedCharactersJp.Add('べ');
		allowedCharactersJp.Add('ぺ');
		allowedCharactersJp.Add('ほ');
		allowedCharactersJp.Add('ぼ');
		allowedCharactersJp.Add('ぽ');
		allowedCharactersJp.Add('ま');
		allowedCharactersJp.Add('み');
		allowedCharactersJp.Add('む');
		allowedCharactersJp.Add('め');
		allowedCharactersJp.Add('も');
		allowedCharactersJp.Add('ゃ');
		allowedCharactersJp.Add('や');
		allowedCharactersJp.Add('ゅ');
		allowedCharactersJp.Add('ゆ');
		allowedCharactersJp.Add('ょ');
		allowedCharactersJp.Add('よ');
		allowedCharactersJp.Add('ら');
		allowedCharactersJp.Add('り');
		allowedCharactersJp.Add('る');
		allowedCharactersJp.Add('れ');
		allowedCharactersJp.Add('ろ');
		allowedCharactersJp.Add('ゎ');
		allowedCharactersJp.Add('わ');
		allowedCharactersJp.Add('を');
		allowedCharactersJp.Add('ん');
		// Katakana with their small and voiced forms, ending with the long vowel mark.
		allowedCharactersJp.Add('ァ');
		allowedCharactersJp.Add('ア');
		allowedCharactersJp.Add('ィ');
		allowedCharactersJp.Add('イ');
		allowedCharactersJp.Add('ゥ');
		allowedCharactersJp.Add('ウ');
		allowedCharactersJp.Add('ェ');
		allowedCharactersJp.Add('エ');
		allowedCharactersJp.Add('ォ');
		allowedCharactersJp.Add('オ');
		allowedCharactersJp.Add('カ');
		allowedCharactersJp.Add('ガ');
		allowedCharactersJp.Add('キ');
		allowedCharactersJp.Add('ギ');
		allowedCharactersJp.Add('ク');
		allowedCharactersJp.Add('グ');
		allowedCharactersJp.Add('ケ');
		allowedCharactersJp.Add('ゲ');
		allowedCharactersJp.Add('コ');
		allowedCharactersJp.Add('ゴ');
		allowedCharactersJp.Add('サ');
		allowedCharactersJp.Add('ザ');
		allowedCharactersJp.Add('シ');
		allowedCharactersJp.Add('ジ');
		allowedCharactersJp.Add('ス');
		allowedCharactersJp.Add('ズ');
		allowedCharactersJp.Add('セ');
		allowedCharactersJp.Add('ゼ');
		allowedCharactersJp.Add('ソ');
		allowedCharactersJp.Add('ゾ');
		allowedCharactersJp.Add('タ');
		allowedCharactersJp.Add('ダ');
		allowedCharactersJp.Add('チ');
		allowedCharactersJp.Add('ヂ');
		allowedCharactersJp.Add('ッ');
		allowedCharactersJp.Add('ツ');
		allowedCharactersJp.Add('ヅ');
		allowedCharactersJp.Add('テ');
		allowedCharactersJp.Add('デ');
		allowedCharactersJp.Add('ト');
		allowedCharactersJp.Add('ド');
		allowedCharactersJp.Add('ナ');
		allowedCharactersJp.Add('ニ');
		allowedCharactersJp.Add('ヌ');
		allowedCharactersJp.Add('ネ');
		allowedCharactersJp.Add('ノ');
		allowedCharactersJp.Add('ハ');
		allowedCharactersJp.Add('バ');
		allowedCharactersJp.Add('パ');
		allowedCharactersJp.Add('ヒ');
		allowedCharactersJp.Add('ビ');
		allowedCharactersJp.Add('ピ');
		allowedCharactersJp.Add('フ');
		allowedCharactersJp.Add('ブ');
		allowedCharactersJp.Add('プ');
		allowedCharactersJp.Add('ヘ');
		allowedCharactersJp.Add('ベ');
		allowedCharactersJp.Add('ペ');
		allowedCharactersJp.Add('ホ');
		allowedCharactersJp.Add('ボ');
		allowedCharactersJp.Add('ポ');
		allowedCharactersJp.Add('マ');
		allowedCharactersJp.Add('ミ');
		allowedCharactersJp.Add('ム');
		allowedCharactersJp.Add('メ');
		allowedCharactersJp.Add('モ');
		allowedCharactersJp.Add('ャ');
		allowedCharactersJp.Add('ヤ');
		allowedCharactersJp.Add('ュ');
		allowedCharactersJp.Add('ユ');
		allowedCharactersJp.Add('ョ');
		allowedCharactersJp.Add('ヨ');
		allowedCharactersJp.Add('ラ');
		allowedCharactersJp.Add('リ');
		allowedCharactersJp.Add('ル');
		allowedCharactersJp.Add('レ');
		allowedCharactersJp.Add('ロ');
		allowedCharactersJp.Add('ヮ');
		allowedCharactersJp.Add('ワ');
		allowedCharactersJp.Add('ヲ');
		allowedCharactersJp.Add('ン');
		allowedCharactersJp.Add('ヴ');
		allowedCharactersJp.Add('ヵ');
		allowedCharactersJp.Add('ヶ');
		allowedCharactersJp.Add('ー');
	}

	/// <summary>
	/// Filled by the static constructor and only read afterwards.
	/// </summary>
	public static List<char> allowedCharacters;
	public static List<char> allowedCharactersJp;
	/// <summary>
	/// 31 slots filled by PrepareDictionaries: ordinary phrases go by first character into slots 0
	/// to 26, then 27 holds jeers, 28 cheers, and 29 and 30 the Bowhemoth jeer and cheer sets. The
	/// array stays null until PrepareDictionaries runs, so a Translate of two or more characters
	/// before then throws.
	/// </summary>
	public static DictionaryIndex[] indexes;
	/// <summary>
	/// Read by Translate, LocalizedImage.GetImagePath and LocalizedText.Write. Set it through
	/// ChangeLanguage so existing texts and images refresh.
	/// </summary>
	public static Language language = Language.English;
	/// <summary>
	/// Run through Translate and substituted for each "@@@" in a cheer.
	/// </summary>
	public static string insertNameHere = "TWO";
	/// <summary>
	/// Stays false until the first ChangeLanguage call; LocalizedText writes nothing while it is
	/// false.
	/// </summary>
	public static bool initialized = false;

	/// <summary>
	/// Replaces, through ref, each character not in the chosen list with '?', keeping length and
	/// positions. Example with japanese false: "a~b" becomes "a?b" and "あい" becomes "??". An empty
	/// string stays empty; a null string throws on Length.
	/// </summary>
	public static void RemoveUnknownCharacters(ref string targetString, bool japanese)
	{
        string newString = "";
		for (int w = 0; w < targetString.Length; w++)
		{
			// The flag alone picks the list, checked one character at a time.
			if (!japanese)
				newString += (allowedCharacters.Contains(targetString[w]) ? targetString[w] : '?').ToString();
			else
				newString += (allowedCharactersJp.Contains(targetString[w]) ? targetString[w] : '?').ToString();
		}
		targetString = newString;
	}

	/// <summary>
	/// Returns true at the first character that is in the Japanese list but absent from the default
	/// one, which covers kana and the few symbols only the second list holds. Example: "abcア" is
	/// true at the fourth character. "abc" and "" are false, and a kanji-only string is false
	/// because neither list has kanji.
	/// </summary>
	public static bool IsJapanese(string targetString)
	{
		for (int w = 0; w < targetString.Length; w++)
		{
			if (!allowedCharacters.Contains(targetString[w]) && allowedCharactersJp.Contains(targetString[w]))
				return true;
		}
		return false;
	}

    /// <summary>
    /// initialized is set before the loops because LocalizedText.Write only starts its coroutine
    /// when it is true. language is set before them so each Write and Load reads the new value.
    /// Each text is rewritten from its stored text field, so that field is translated again rather
    /// than the currently shown string.
    /// </summary>
    public static void ChangeLanguage(Language newLanguage)
	{
        initialized = true;
		language = newLanguage;
		LocalizedText[] texts = GameObject.FindObjectsOfType<LocalizedText>();
		for (int i = 0; i < texts.Length; i++)
        {
			texts[i].Write(texts[i].text);
        }
		// FindObjectsOfType returns only active objects, so an object inactive at this moment
		// keeps its old text or sprite until it writes or loads again.
		LocalizedImage[] images = GameObject.FindObjectsOfType<LocalizedImage>();
		for(int i = 0; i < images.Length; i ++)
        {
			images[i].Load();
        }
    }

    /// <summary>
    /// The key is only a fallback: the jeer flag makes FindInDictionaries pick a random jeer entry.
    /// "(random jeer)" comes back only if that entry's translation is shorter than two characters.
    /// </summary>
    public static string PrepareJeer()
    {
        return Translate("(random jeer)", true, false);
    }

    /// <summary>
    /// Same for cheers; here the result also has "@@@" replaced with the translated name.
    /// </summary>
    public static string PrepareCheer()
    {
        return Translate("(random cheer)", false, true);
    }

    /// <summary>
    /// Strings under two characters are returned untouched and never looked up. A missing or
    /// too-short translation falls back to the input. "%%" in table text becomes a newline.
    /// Example: a cheer whose French text is "Bravo @@@ !", with no entry for "TWO", yields "Bravo
    /// TWO !" because the nested Translate falls back to "TWO".
    /// </summary>
    public static string Translate(string original, bool jeer = false, bool cheer = false)
	{
        // Null gives an empty string rather than null.
        if (original == null)
			return "";
        else if (original.Length < 2)
			return original;
		string outString = FindInDictionaries(original, jeer, cheer);
        if (outString == null)
			return original;

        if (outString.Length < 2)
			return original;
		outString = outString.Replace("%%", "\n");
		// The nested call passes cheer as false, so it cannot recurse into another name
		// substitution.
		if (cheer)
			outString = outString.Replace("@@@", Translate(insertNameHere, false, false));
		return outString;
	}

	/// <summary>
	/// Chooses a slot, finds the first Word whose original equals the key and returns that word's
	/// field for the current language. When nothing matches, or language has no case here, the key
	/// itself comes back. For jeers and cheers that key is the randomly drawn original, not the
	/// caller's string.
	/// </summary>
	static string FindInDictionaries(string originalString, bool jeer = false, bool cheer = false)
	{
		string original = originalString;
		int index = 0;
		// Drawn on every call, though only the jeer branch reads it; the range is 0 to 99
		// inclusive.
		int randomNum = UnityEngine.Random.Range(0, 100);
		string indexString = "Dictionary";
		if (jeer)
		{
			index = 27;
			// In game mode 5 and outside Japanese, values 51 to 99 (49 of 100) select the
			// Bowhemoth jeers; other values use the usual jeers.
			if (GameManager.instance.gameMode == 5 && randomNum > 50 && language != Language.Japanese)
			{
				index = 29;
				indexString = "BowhemothJeersDictionary";
			}
			else
			{
				index = 27;
				indexString = "JeersDictionary";
			}
		}
		else if (cheer)
		{
			index = 28;
			indexString = "CheersDictionary";
		}
		else
		{
			// Only reached for ordinary lookups, after Translate has ensured at least two
			// characters, so original[0] exists. ToUpper makes "apple" and "Apple" share a slot.
			char firstLetter = char.ToUpper(original[0]);
			indexString += (firstLetter >= 'A' && firstLetter <= 'Z' ? firstLetter : '0').ToString();
			// Slots 1 to 26 are the letters A to Z; any other first character stays at index 0.
			for (int i = 1; i <= 26; i++)
			{
				if (firstLetter.ToString() == ((Index)i).ToString())
					index = i;
			}
		}
		if (jeer || cheer)
			original = indexes[index].words[UnityEngine.Random.Range(0, indexes[index].words.Count)].original;
		// Linear search; if a key appears twice, the first entry wins.
		Word trans = indexes[index].words.Find(x => x.original == original);
		if (trans != null)
		{
			switch (language)
			{
				case Language.English:
					return trans.English;
				case Language.French:
					return trans.French;
				case Language.Italian:
					return trans.Italian;
				case Language.German:
					return trans.German;
				case Language.Spanish:
					return trans.Spanish;
				case Language.Japanese:
					return trans.Japanese;
			}
		}
		
		
		return original;
	}

	/// <summary>
	/// Must run before any Translate. Each slot loads the text asset Localization/&lt;name&gt; from
	/// Resources: slot 0 loads "Dictionary0", the lettered slots load "Dictionary" plus the Index
	/// name, and 27 to 30 load the named jeer and cheer sets. A missing asset makes Resources.Load
	/// return null, so .text throws and later slots stay unloaded.
	/// </summary>
	public static void PrepareDictionaries()
	{
		indexes = new DictionaryIndex[31];
        for (int i = 0; i < indexes.Length; i++)
        {
            string indexString = "Dictionary";
            switch(i)
            {
                case 0:
					indexString += '0';
                    break;
                case 27:
                    indexString = "JeersDictionary";
                    break;
				case 28:
					indexString = "CheersDictionary";
					break;
				case 29:
					indexString = "BowhemothJeersDictionary";
					break;
				case 30:
					indexString = "BowhemothCheersDictionary";
					break;
                default:
                    indexString += ((Index)i).ToString();
                    break;
            }
            XmlReader r = XmlReader.Create(new StringReader(Resources.Load<TextAsset>("Localization/" + indexString).text));
            // Each asset must be XML that XmlSerializer maps to DictionaryIndex; malformed or
            // mismatched content makes Deserialize throw InvalidOperationException.
            XmlSerializer serializer = new XmlSerializer(typeof(DictionaryIndex));
            indexes[i] = serializer.Deserialize(r) as DictionaryIndex;
            r.Close();
        }
	}
}
