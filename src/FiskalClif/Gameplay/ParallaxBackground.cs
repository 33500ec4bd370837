/*
 * Scrolls sprites from right to left across the screen for a parallax layer. Each update moves
 * every sprite left in proportion to the screen width, drops sprites that have gone past the left
 * edge, and sometimes spawns a new sprite off the right edge at a random height. Each position
 * stores the texture index in Z, and Draw uses that index to pick the texture and its scale.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Util;

namespace FiskalClif.Gameplay {
  class ParallaxBackground {
    /// <summary>
    /// X and Y give the screen position of a sprite, and Z holds its texture index stored as a
    /// float.
    /// </summary>
    private readonly List<Vector3> Positions = new List<Vector3>();
    private readonly List<Texture2D> Textures = new List<Texture2D>(4);
    private readonly List<Vector2> Scaling = new List<Vector2>(4);
    private readonly List<Vector2> TexSizes = new List<Vector2>(4);
    private readonly float ItemDistribution;
    private readonly float DistanceScale;
    private readonly Vector2 ScreenSize;

    /// <summary>
    /// A fraction of the screen size. While it is zero, spawns skip the spacing check.
    /// </summary>
    public Vector2 MinSeparation = Vector2.Zero;
    private readonly List<Vector2> WorkingPositions = new List<Vector2>();

    public ParallaxBackground(float distMoveScale, float itemDistr, Texture2D tex, Vector2 texSizePct) {
      ItemDistribution = itemDistr;
      DistanceScale = distMoveScale;
      ScreenSize = new Vector2(tex.GraphicsDevice.Viewport.Width, tex.GraphicsDevice.Viewport.Height);
      AddTexture(tex, texSizePct);
    }

    /// <summary>
    /// Runs updateCount steps that together cover a deltaPos of 1, so the layer starts out already
    /// filled instead of empty.
    /// </summary>
    public void InitializeUpdate(int updateCount) {
      float delta = 1f / updateCount;
      for (int i = 0; i < updateCount; ++i)
        Update(delta);
    }

    public void AddTexture(Texture2D tex, Vector2 texSizePct) {
      Textures.Add(tex);
      TexSizes.Add(new Vector2(tex.Width, tex.Height));
      // Scales each sprite to a fraction of the screen. For example, 0.1 of a 1280 wide screen
      // with a 64 px texture gives a scale of 2, which draws the texture 128 px wide.
      Scaling.Add(new Vector2(texSizePct.X * ScreenSize.X / tex.Width, texSizePct.Y * ScreenSize.Y / tex.Height));
    }

    public void Update(float deltaPos) {
      // For deltaPos 1/60 and ItemDistribution 30, the bound is 30. The bound is never below 1,
      // and a spawn is tried only when the draw returns 0.
      bool addLoc = Utils.Random.Next((int)Math.Max(1f, deltaPos * 60f * ItemDistribution)) == 0;
      WorkingPositions.Clear();
      for (int i = 0; i < Positions.Count; ++i) {
        // At a width of 1280 with deltaPos 1/60 and DistanceScale 0.5, each sprite moves 10.67 px
        // left.
        Positions[i] = Positions[i] - Vector3.UnitX * ScreenSize.X * deltaPos * DistanceScale;
        // The i-- after RemoveAt keeps the loop from skipping the element that moves into slot i.
        if (Positions[i].X < -200) Positions.RemoveAt(i--);
        else if (addLoc && MinSeparation != Vector2.Zero && Positions[i].X > ScreenSize.X - 50) WorkingPositions.Add(new Vector2(Positions[i].X, Positions[i].Y));
      }

      if (addLoc) {
        // Spawns 200 px past the right edge, which matches the 200 px margin at which sprites are
        // removed on the left.
        Vector2 loc = new Vector2(ScreenSize.X + 200, ScreenSize.Y * Utils.RandomFloat());
        if (MinSeparation != Vector2.Zero) {
          for (int i = 0; i < WorkingPositions.Count; ++i) {
            Vector2 sepDist = MinSeparation * ScreenSize;
            if (WorkingPositions[i].Y - sepDist.Y < loc.Y && WorkingPositions[i].Y + sepDist.Y > loc.Y && WorkingPositions[i].X + sepDist.X > loc.X) {
              // Vector2.Zero marks the spawn as rejected because it is too close to a sprite near
              // the right edge.
              loc = Vector2.Zero; break;
            }
          }
        }
        if (loc != Vector2.Zero)
          Positions.Add(new Vector3(loc, Utils.Random.Next(Textures.Count)));
      }
    }

    public void Draw(SpriteBatch sb) {
      int ix;
      foreach (Vector3 v in Positions) {
        // Adds a small amount before truncating, so a stored index such as 2.9999 still becomes 2.
        ix = (int)(v.Z + 0.0001f); //Roundoff safety
        sb.Draw(Textures[ix], new Vector2(v.X, v.Y), null, Color.White, 0, Vector2.Zero, Scaling[ix], SpriteEffects.None, 0);
      }
    }
  }
}
