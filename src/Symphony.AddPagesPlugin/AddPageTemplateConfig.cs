/*
 * Holds a named text value together with a point position.
 */
using System.Drawing;

namespace Symphony.AddPagesPlugin
{
  public class AddPageTemplateConfig
  {
    public string Name { get; set; }
    public Point Position { get; set; }
    public string Value { get; set; }
  }
}
