/*
 * Turns template lines of the form 'X:Y|text' into page coordinates and a Helvetica phrase at the
 * configured font size.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Symphony.AddPagesPlugin
{
  internal class CustomPhrase
  {
    /// <summary>
    /// Coordinates must be unsigned whole numbers, and the match may begin anywhere in the line.
    /// For '100:50|Note', X is 100, Y is 50 and the text is Note.
    /// </summary>
    static readonly Regex regex = new Regex(@"(\d+):(\d+)\|(.*)", RegexOptions.Singleline);
    static readonly BaseFont bf = BaseFont.CreateFont("Helvetica", BaseFont.CP1252, BaseFont.NOT_EMBEDDED);

    public static IEnumerable<CustomPhrase> ParseCollection(StringCollection phraseSeeds)
    {
      foreach(var seed in phraseSeeds)
        yield return new CustomPhrase(seed);
    }

    public static IEnumerable<CustomPhrase> ParseCollection(IEnumerable<string> phraseSeeds)
    {
      foreach (var seed in phraseSeeds)
        yield return new CustomPhrase(seed);
    }

    public CustomPhrase(string phraseSeed)
    {
      var match = CustomPhrase.regex.Match(phraseSeed);

      // A line that does not match leaves X and Y at 0 and Phrase null.
      if(match.Success)
      {
        this.X = float.Parse(match.Groups[1].Value);
        this.Y = float.Parse(match.Groups[2].Value);

        this.Phrase = new Phrase(match.Groups[3].Value, new Font(CustomPhrase.bf, Properties.Settings.Default.FontSize));
      }
    }

    public CustomPhrase()
    {
    }

    public float X { get; set; }
    public float Y { get; set; }
    public Phrase Phrase { get; set; }
  }
}
