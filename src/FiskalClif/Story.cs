/*
 * Parses a story XML document into an ordered list of scenes. The root "story" tags are skipped,
 * each "scene" element's subtree is passed to Scene, and any other tag stops parsing with an
 * exception. Reset resets every scene so the story can be played again.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Xml;

namespace FiskalClif {
  class Story {
    public static string DefaultFont = null;
    public static Texture2D BubbleTex = null;

    public readonly List<Scene> Scenes = new List<Scene>();

    public Story(XmlReader xml, Game g) {
      // DefaultFont must be set before parsing. BubbleTex falls back to a shared pixel texture.
      if (DefaultFont == null) throw new InvalidOperationException("You must set DefaultFont before creating a Story");
      if (BubbleTex == null) BubbleTex = Util.Utils.Pixel(g.GraphicsDevice);

      while (xml.Read()) {
        if (xml.NodeType == XmlNodeType.Element || xml.NodeType == XmlNodeType.EndElement) {
          if (xml.Name == "story") continue;
          else if (xml.Name == "scene") Scenes.Add(new Scene(xml.ReadSubtree(), g));
          else throw new InvalidOperationException("Unknown tags found at story-level: " + xml.Name);
        }
      }
    }

    public void Reset() {
      foreach (Scene s in Scenes)
        s.Reset();
    }
  }
}
