namespace Util {
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Net;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Globalization;
	using System.Xml;
	using System.IO.Compression;
	using System.IO;
    using System.IO.IsolatedStorage;

	/// <summary>
	/// A static helper class filled with a bunch of useful utility functions.
	/// </summary>
	internal static class Utils {
        public static readonly PacketWriter PWrite = new PacketWriter();
        public static readonly PacketReader PRead = new PacketReader();
        public static IsolatedStorageFile GetIso() { return IsolatedStorageFile.GetUserStoreForApplication(); }

		public static readonly Random Random = new Random();
		public static readonly Random NonRandom = new Random(2012);
        public const bool IsDebug = true;
        public const bool IsRunningOnXbox = true;
		public static readonly Color SoloCupBlue = new Color(60,60,229);
		public static readonly Color SoloCupRed = new Color(230,46,46);
		public static readonly Color SoloBlueFade = Color.Lerp(SoloCupBlue, Color.White, .75f);
		public static readonly Color SoloRedFade = Color.Lerp(SoloCupRed, Color.White, .75f);
		public static KeyboardState KeyboardDefaults;
		public static GamePadState GamePadDefaults;
		public static readonly Vector3 ZeroX = new Vector3(0,1,1);
		public static readonly Vector3 ZeroY = new Vector3(1,0,1);
		public static readonly Vector3 ZeroZ = new Vector3(1,1,0);
		public static readonly Vector2 InvertY2 = new Vector2(1,-1);
		public static readonly Vector3 InvertY3 = new Vector3(1,-1,1);
		public static readonly TimeSpan TenSeconds = TimeSpan.FromSeconds(10);
		public static readonly TimeSpan FiveSeconds = TimeSpan.FromSeconds(5);
		public static readonly TimeSpan FourSeconds = TimeSpan.FromSeconds(4);
		public static readonly TimeSpan ThreeSeconds = TimeSpan.FromSeconds(3);
		public static readonly TimeSpan TwoSeconds = TimeSpan.FromSeconds(2);
		public static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);
		public static readonly TimeSpan HalfSecond = TimeSpan.FromSeconds(.5);
		public static readonly TimeSpan ThirdSecond = TimeSpan.FromSeconds(1.0 / 3);
		public static readonly TimeSpan QuarterSecond = TimeSpan.FromSeconds(.25);
		public static readonly TimeSpan FifthSecond = TimeSpan.FromSeconds(.2);
		public static readonly TimeSpan TenthSecond = TimeSpan.FromSeconds(.1);
		public static readonly TimeSpan SecondOver30 = TimeSpan.FromSeconds(1.0 / 30);
		public static readonly TimeSpan SecondOver60 = TimeSpan.FromSeconds(1.0 / 60);

		/// <summary>
		/// Reads Key-Value pairs from an XmlReader. The XML data should be formatted as follows:<br />
		///  &lt;tag key=''this_is_my_key'' value=''{Rectangle X:5 Y:11 W:10 H:6}'' /&gt;<br />
		///  &lt;tag key=''my_key2'' value=''some other value'' /&gt;<br />
		/// etc.<br />
		/// This will just find the two attributes for every element found. <i>If an element has no attribute named "key" it will be skipped.</i>
		/// </summary>
		/// <param name="xmlr"></param>
		/// <returns></returns>
		public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr) {
			return ReadKeyValuePairs(xmlr, null);
		}

		/// <summary>
		/// Same concept as ReadKeyValuePairs, but this time we provide a nodeName. If we get a child node that is NOT nodeName, it will be skipped.
		/// </summary>
		/// <param name="xmlr"></param>
		/// <param name="nodeName"></param>
		/// <returns></returns>
		public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr, string nodeName) {
			return ReadKeyValuePairs(xmlr, nodeName, "key", "value");
		}

		/// <summary>
		/// Same concept as ReadKeyValuePairs, but this time instead of using key/value we can specify what the keyAttr and valueAttr member names should be. Both must be non-null.
		/// </summary>
		/// <param name="xmlr"></param>
		/// <param name="nodeName"></param>
		/// <param name="keyAttr"></param>
		/// <param name="valueAttr"></param>
		/// <returns></returns>
		public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr, string nodeName, string keyAttr, string valueAttr) {
			if (keyAttr == null || valueAttr == null)
				throw new ArgumentNullException("Key and Value attributes must be non-null.");

			var dic = new Dictionary<string, string>();
			string key;

			while (xmlr.Read()) {
				if (xmlr.NodeType != XmlNodeType.Element)
					continue;
				if (nodeName != null && xmlr.Name != nodeName)
					continue;
				if ((key = xmlr[keyAttr]) == null)
					continue;

				if (dic.ContainsKey(key))
					throw new ArgumentException("XmlReader invalid: duplicate keys found for " + key);
				dic.Add(key, xmlr[valueAttr]);
			}
			return dic;
		} 

		/// <summary>
		/// Randomly selects an item from the given List, from a variable of type IList since it's the most usefully formatted (but not hard limited to a given type). <p></p>
		/// Utilizes Utils.Random to make the random selection.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="itemList"></param>
		/// <returns></returns>
		public static T RandomSelection<T>(IEnumerable<T> itemList) {
			int N = 0;
			T retItem = default(T);
			if (itemList is T[])
				N = (itemList as T[]).Length;
			else if (itemList as IList<T> != null)
				N = (itemList as IList<T>).Count;
			else foreach (T item in itemList) N++;

			if (!(N > 0))
				throw new ArgumentException("must have an item to select (itemList is empty)!");

			N = Random.Next(N);

			foreach (T item in itemList) {
				if (--N < 0) {
					retItem = item;
					break;
				}
			}
			return retItem;
		}

		/// <summary>
		/// Returns a float value between 0 (inclusive) and 1 (exclusive).
		/// </summary>
		/// <returns></returns>
		public static float RandomFloat() {
			return (float) Random.NextDouble();
		}

		public static Vector2 RandomVector2() {
			return Vector2.Normalize(new Vector2(RandomFloat() - .5f, RandomFloat() - .5f));
		}

		public static Vector3 RandomVector3() {
			return Vector3.Normalize(new Vector3(RandomFloat() - .5f, RandomFloat() - .5f, RandomFloat() - .5f));
		}

		/// <summary>
		/// Parses a Float value using InvariantCulture for any string (no need to worry about culture-specific formatting).
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static float ParseFloat(string s) {
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses a comma-separated string of two floats into a Vector2.
		///  ex: vec = ParseVector2("3,-1.5") returns:
		///  [3]
		///  [-1.5]
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static Vector2 ParseVector2(string s) {
			string[] sps = s.Split(',');
			if (sps.Length != 2) throw new ArgumentException("Could not parse as Vector2, not enough values: " + sps.Length);
			return new Vector2(ParseFloat(sps[0]), ParseFloat(sps[1]));
		}

		public static Vector3 ParseVector3(string s) {
			string[] sps = s.Split(',');
			if (sps.Length != 3) throw new ArgumentException("Could not parse as Vector3, not enough values: " + sps.Length);
			return new Vector3(ParseFloat(sps[0]), ParseFloat(sps[1]), ParseFloat(sps[2]));
		}

		public static Vector4 ParseVector4(string s) {
			string[] sps = s.Split(',');
			if (sps.Length != 4) throw new ArgumentException("Could not parse as Vector4, not enough values: " + sps.Length);
			return new Vector4(ParseFloat(sps[0]), ParseFloat(sps[1]), ParseFloat(sps[2]), ParseFloat(sps[3]));
		}

		/// <summary>
		/// A quick sigmoid function that doesn't use the annoying e or logs, which can sometimes be dreadful for performance.
		/// <br />
		/// The input x can be in any range. The output will be in the range (-1, 1). For x=0, f(x)=0.
		/// <p />
		/// This is useful for quickly damping responses. <i>Looks like an S.</i>
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static float EasySigmoid(float x) {
			// this would just be x / ( 1 + ||x||)
			return x / (1 + Math.Abs(x) );
		}

		public static float EasySigmoid(float x, float xOffset, float curveSmoothness) {
			return (x - xOffset) / (curveSmoothness + Math.Abs(x - xOffset) );
		}

		/// <summary>
		/// Gets rectangle borders from a given rectangle (boundingRect) and a border Size. If not null, it will store rectangles into the given array. <br />
		/// If rectBuffer is null, then it will create a new array of size 4 to return. <br />
		/// If the given array object is not null but does not have a length of 4, it must have a length of greater than 4. Any elements after the 4th (index = 3) will be unaffected.
		/// </summary>
		/// <param name="boundingRect"></param>
		/// <param name="borderSize"></param>
		/// <param name="rectBuffer"></param>
		/// <returns></returns>
		public static Rectangle[] GetRectangleBorders(Rectangle boundingRect, int borderSize, Rectangle[] rectBuffer) {
			if (rectBuffer == null)
				rectBuffer = new Rectangle[4];
			rectBuffer[0] = new Rectangle(boundingRect.X, boundingRect.Y, boundingRect.Width, borderSize);
			rectBuffer[1] = new Rectangle(boundingRect.X, boundingRect.Y + borderSize, borderSize, boundingRect.Height - 2 * borderSize);
			rectBuffer[2] = new Rectangle(boundingRect.X, boundingRect.Bottom - borderSize, boundingRect.Width, borderSize);
			rectBuffer[3] = new Rectangle(boundingRect.Right - borderSize, boundingRect.Y + borderSize, borderSize, boundingRect.Height - 2 * borderSize);
			return rectBuffer;
		}

		private static readonly Dictionary<GraphicsDevice, Texture2D> DevicePixels = new Dictionary<GraphicsDevice, Texture2D>();
		/// <summary>
		/// Returns a single-pixel, WHITE, Texture2D. Works for multiple GraphicsDevices at once.<br />
		/// It's highly used, so it's cached as well, so don't worry about performance here.
		/// </summary>
		/// <param name="graphicsDevice"></param>
		/// <returns></returns>
		public static Texture2D Pixel(this GraphicsDevice graphicsDevice) {
			if (graphicsDevice == null)
				throw new ArgumentNullException("graphicsDevice");
			if (!DevicePixels.ContainsKey(graphicsDevice)) {
				var t = new Texture2D(graphicsDevice, 1, 1);
				t.SetData(new Color[] { Color.White });
				DevicePixels[graphicsDevice] = t;
			}
			return DevicePixels[graphicsDevice];
		}

		/// <summary>
		/// Returns the center point of a Viewport in Vector2 form (Vector2).
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static Vector2 GetCenter(this Viewport v) {
			return new Vector2(v.X + v.Width / 2, v.Y + v.Height / 2);
		}

		/// <summary>
		/// Uses spriteBatch object to draw a pixel-sized rectangle that fills the whole Viewport with the given Color c.
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="c"></param>
		public static void FillViewport(this SpriteBatch sb, Color c) {
			sb.Draw(Pixel(sb.GraphicsDevice), sb.GraphicsDevice.Viewport.Bounds, c);
		}

		/// <summary>
		/// Uses a SpriteBatch to draw a Styled Box (quadrilateral) that has various options and styles. <br />
		///  <i>Notes:</i> <br />
		/// If fillOption is NotFill, no fill will be drawn. If it is MinimumEdge, as much of the pixel fill as possible will be drawn without crossing the corners and top/bottom texture boundaries. <br />
		///  MaximumEdge draws to the absolute edge of the texture of ANY section. In this case it is result size based, and fully covers the entire result rectangle with the fill color. <br />
		///  Currently no option to fill with texture. <p />
		///  The only segments that can be tiled properly are the two edge textures. The corners will be drawn together along with one part of the edges no matter what. <br />
		///  The minimum size is 2x width of a corner texture by 2x height of a corner texture (so the minimum size of a square is based off of the corner). <br />
		///  If the input size is less, it will be bumped up to the minimum and then the final size will be returned via the reference input size parameter.
		/// </summary>
		/// <param name="sb">The SpriteBatch to draw with.</param>
		/// <param name="size">Though not required, this desired size (also, the final size resultant) is used to layout all the styled box rectangles on this box's boundaries, and cannot be less than 2x the width and 2x the height of the corner. The corners will be snapped up if the desired size is too small. This will be modified to match the final size, as a convenience.</param>
		/// <param name="centerLocation">The point that the center of the box should lie on.</param>
		/// <param name="corners">A Texture2D of a corner... up to you what you want in the corner of course.</param>
		/// <param name="edgesTopBot">A Texture2D containing the top and bottom of all width edges. The bottom edge should be above the top edge in the texture (flipped in a way), so everything is looking from the top.</param>
		/// <param name="edgesLeftRight">A Texture2D containing the left and right edges of all height. The right edge should be on the left side of the texture, also flipped (to create nicer continuous textures when resultant size is odd).</param>
		/// <param name="textureColor">The color that the corner and edge textures will be drawn in.</param>
		/// <param name="fill">Color of the fill component of the box.</param>
		/// <param name="fillOption">If it is MinimumEdge, as much of the pixel fill as possible will be drawn without crossing the corners and top/bottom texture boundaries.<br />MaximumEdge draws to the absolute edge of the texture of ANY section.</param>
		/// <param name="tiledEdges">Tiled edges will resultantly tile the top/bottom and left/right with the corresponding textures. Else, they will not tile, a little difference is applied at the end so that it fills the rest of the space required.</param>
		public static void DrawStyledBox(this SpriteBatch sb, ref Vector2 size, Vector2 centerLocation, Texture2D corners, Texture2D edgesTopBot, Texture2D edgesLeftRight, Color textureColor, Color fill, StyledBoxFill fillOption, bool tiledEdges) {
			Point resSize = new Point((int) Math.Round(size.X), (int) Math.Round(size.Y));
			Point center = new Point((int) centerLocation.X, (int) centerLocation.Y);
			Color tColor = textureColor;

			// styled box has to have even widths. If not already, they are bumped up to be so
			if (resSize.X % 2 == 1)
				resSize.X += 1;
			if (resSize.Y % 2 == 1)
				resSize.Y += 1;

			// base size
			int cornersW = corners.Width * 2;
			int cornersH = corners.Height * 2;
			int edgeTBW = edgesTopBot.Width;
			int edgeLRH = edgesLeftRight.Height;

			// minimum size
			resSize.X = Math.Max(resSize.X, cornersW);
			resSize.Y = Math.Max(resSize.Y, cornersH);

			// normalize resultant size such that it is a multiple of the corner base size plus an edge
			float widthOverSize = resSize.X - cornersW;
			float heightOverSize = resSize.Y - cornersH;
			int edgeTBYs = (int) (widthOverSize / edgeTBW) + (widthOverSize % edgeTBW == 0 ? 0 : 1);
			int edgeLRXs = (int) (heightOverSize / edgeLRH) + (heightOverSize % edgeLRH == 0 ? 0 : 1);

			// snap to multiple
			resSize.X = cornersW + edgeTBYs * edgeTBW;
			resSize.Y = cornersH + edgeLRXs * edgeLRH;
			size = new Vector2(resSize.X, resSize.Y);

			Vector2 upLeft = new Vector2(center.X - size.X / 2, center.Y - size.Y / 2);
			Vector2 drawSize = size;
			Vector2 fillPadding = Vector2.Zero;
			if (fillOption == StyledBoxFill.MinimumEdge)
				fillPadding = new Vector2(Math.Min(cornersW / 2, edgesLeftRight.Width), Math.Min(cornersH / 2, edgesTopBot.Height));
			else if (fillOption == StyledBoxFill.MaximumEdge)
				fillPadding = new Vector2(Math.Max(cornersW / 2, edgesLeftRight.Width), Math.Max(cornersH / 2, edgesTopBot.Height));

			sb.Draw(Pixel(sb.GraphicsDevice), upLeft + fillPadding, null, fill, 0, Vector2.Zero, drawSize - 2 * fillPadding, SpriteEffects.None, 0);

			for (int X = 0; X < 2; X++) { // left to right
				var effectLR = X == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
				Vector2 drawPos = new Vector2(center.X, center.Y) - size / 2; // top left section; handles all scenarios

				// upper left corner
				if (X == 1) // upper right corner
					drawPos.X = center.X + size.X / 2 - corners.Width; // upper right corner
				sb.Draw(corners, drawPos, null, tColor, 0, Vector2.Zero, 1, effectLR, 0);

				if (X == 1)
					drawPos.X = center.X + size.X / 2 - edgesLeftRight.Width; // upper right vertical edge
				// Vertical Edges
				if (tiledEdges) {
					drawPos.Y += corners.Height; 
					for (; drawPos.Y < center.Y + size.Y / 2 - corners.Height; drawPos.Y += edgeLRH) // left vertical edge
						sb.Draw(edgesLeftRight, drawPos, null, tColor, 0, Vector2.Zero, 1, effectLR, 0);
				} else {
					drawPos.Y += corners.Height;
					// left vertical edge
					float yScale = Math.Max(0, center.Y + size.Y / 2 - drawPos.Y - corners.Height);
					sb.Draw(edgesLeftRight, drawPos, null, tColor, 0, Vector2.Zero, new Vector2(1, yScale / edgesLeftRight.Height), effectLR, 0);
					drawPos.Y += yScale;
				}

				// lower left corner
				if (X == 1) // lower right corner
					drawPos.X = center.X + size.X / 2 - corners.Width;
				sb.Draw(corners, drawPos, null, tColor, 0, Vector2.Zero, 1, effectLR | SpriteEffects.FlipVertically, 0);

				// horizontal edges
				var effectTB = X == 0 ? SpriteEffects.None : SpriteEffects.FlipVertically; // lets us skip upper and then do lower later
				drawPos = new Vector2(center.X, center.Y) - size / 2; // top left section; handles all scenarios
				if (X == 1) 
					drawPos.Y = center.Y + size.Y / 2 - edgesTopBot.Height;

				if (tiledEdges) { // tiled width
					for (; drawPos.X < center.X + size.X / 2 - cornersW; drawPos.X += edgeTBW)
						sb.Draw(edgesTopBot, drawPos + Vector2.UnitX * corners.Width, null, tColor, 0, Vector2.Zero, 1, effectTB, 0);
				} else { // fit width
					float xScale = Math.Max(0, center.X + size.X / 2 - cornersW - drawPos.X);
					drawPos.X += corners.Width;
					sb.Draw(edgesTopBot, drawPos, null, tColor, 0, Vector2.Zero, new Vector2(xScale / edgesTopBot.Width, 1), effectTB, 0);
					drawPos.X += xScale;
				}
			}
		}

		public static void DrawLine(this SpriteBatch spb, Vector2 p1, Vector2 p2, float width, Color color) {
			float dy = p2.Y - p1.Y;
			float dx = p2.X - p1.X;
			float rotation = (float) Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
			float length = (dx == 0) ? Math.Abs(dy) : ((dy == 0) ? Math.Abs(dx) :
				(float) Math.Sqrt(dx * dx + dy * dy));
			Vector2 size = new Vector2(length, width);
			Vector2 pos = p1 + .5f * new Vector2(dx, dy);

			spb.Draw(Pixel(spb.GraphicsDevice), pos, null, color, rotation, .5f * Vector2.One, size, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Uses a super efficient blur that does not touch the first 1px for each side of the Texture. <br />
		/// It can blur up to a max of "passes" locations away from where it originally was.<br />
		/// WARNING: This method will NOT blur any texture with more than 1 mipmap level (i.e. if (tex.LevelCount > 1)).<br />
		/// It will also throw an exception (NotImplementedException) if the format of the Texture2D format is not SurfaceFormat.Color. Formats like SurfaceFormat.Dxt1 (Xbox 360 default Texture2D format)
		/// </summary>
		/// <param name="tex"></param>
		/// <param name="passes"></param>
		/// <returns></returns>
		public static Texture2D RemakeBlurry(this Texture2D tex, int passes) {
			if (tex.LevelCount > 1)
				throw new NotImplementedException();
			if (tex.Format != SurfaceFormat.Color)
				throw new NotImplementedException();

			// make the texture's width and height even
			int w = tex.Width;
			int h = tex.Height;
			w += 2 - w % 2 + 2 * (passes - 1);
			h += 2 - h % 2 + 2 * (passes - 1);

			// this guarantees either a width of width+2, or width+4; if width was odd width+1 will be returned, then the +1 will make it even, so width+2. if it was even, width+2 will be returned and +2 will make it width+4. same with height
			// we need a 2/4 px wider texture than the default texture so that it blurs evenly (so that the blur doesn't go outward in a shape that isn't a square, since the blur goes outward by one more px on the bottom/right sides
			Color[] arr = new Color[w * h];
			Color[] org = new Color[tex.Width * tex.Height];
			tex.GetData(org);

			int top = (w - tex.Width) / 2;
			int left = (h - tex.Height) / 2;
			for (int y = 0; y < tex.Height; y++) {
				for (int x = 0; x < tex.Width; x++)
					arr[(y + left) * w + top + x] = org[x + y * tex.Width];
			}

			Blur(arr, w, passes);

			Texture2D ntex = new Texture2D(tex.GraphicsDevice, w, h, false, tex.Format);
			ntex.SetData(arr);
			return ntex;
		}

		/// <summary>
		/// This method performs a SUPER efficient way of blurring a one-dimensional color array image that was previously a 2d array image before being converted.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="rowWidth"></param>
		/// <param name="passes"></param>
		public static void Blur(Color[] c, int rowWidth, int passes) {
			int w = rowWidth;
			int h = c.Length / rowWidth;

			for (int pass = 0; pass < passes; pass++) {
				for (int y = pass % 2; y < h - 1; y += 2) {
					for (int x = 1 - pass % 2; x < w - 1; x += 2) {
						Color appliesTo = Color.Lerp(
							Color.Lerp(c[y * w + x], c[y * w + x + w + 1], .5f),
							Color.Lerp(c[y * w + x + 1], c[y * w + x + w], .5f), .5f);
						c[y * w + x + w + 1] = c[y * w + x + 1] = c[y * w + x + w] = c[y * w + x] = appliesTo;
					}
				}
			}
		}

		/// <summary>
		/// Iterates through all effects in all of the ModelMeshes, and calls EnableDefaultLighting on all of them - effects that are not BasicEffects are skipped.
		/// 
		/// Note: Generally, it is preferred to call this method when an effect is loaded onto a model before using it. 
		/// 
		/// In other situations it may be useful to have complex lighting, or to light certain parts of a character to create some mood.
		/// </summary>
		/// <param name="m"></param>
		public static void EnableDefaultLighting(this Model m) {
			for (int i = 0; i < m.Meshes.Count; i++)
				foreach (var basicEffect in m.Meshes[i].Effects)
					if (basicEffect is BasicEffect)
						(basicEffect as BasicEffect).EnableDefaultLighting();
		}

		/// <summary>
		/// Turns lighting on for the given BasicEffect; the rest of this lighting setup is not implemented yet.
		/// </summary>
		/// <param name="basicEffect"></param>
		public static void EnableBetterLighting(this BasicEffect basicEffect) {
			basicEffect.LightingEnabled = true;
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Iterates through all effects in all of the ModelMeshes, and applies a particular texture to each BasicEffect.
		/// </summary>
		/// <param name="m"></param>
		public static void ApplyTexture(this Model m, Texture2D tex) {
			for (int i = 0; i < m.Meshes.Count; i++)
				foreach (var basicEffect in m.Meshes[i].Effects)
					if (basicEffect is BasicEffect)
						(basicEffect as BasicEffect).Texture = tex;
		}
        

		/// <summary>
		/// A helper method that converts a GamePadDPad State to a Vector2, where each *unique* combination of Up/Down/Left/Right is represented by an integer vector value.
		/// <p />
		/// Opposite directions that are pressed together, such as Up/Down or Left/Right, cancel out to zero on that axis.
		/// </summary>
		/// <param name="dpad"></param>
		/// <returns></returns>
		public static Vector2 ToVector2(this GamePadDPad dpad) {
			return getDirectional(dpad.Up == ButtonState.Pressed, dpad.Down == ButtonState.Pressed, dpad.Left == ButtonState.Pressed, dpad.Right == ButtonState.Pressed);
		}

		public static Vector2 GetWSAD(this KeyboardState kb) {
			return getDirectional(kb.IsKeyDown(Keys.W), kb.IsKeyDown(Keys.S), kb.IsKeyDown(Keys.A), kb.IsKeyDown(Keys.D));
		}

		public static Vector2 GetUDLR(this KeyboardState kb) {
			return getDirectional(kb.IsKeyDown(Keys.Up), kb.IsKeyDown(Keys.Down), kb.IsKeyDown(Keys.Left), kb.IsKeyDown(Keys.Right));
		}

		/// <summary>
		/// Converts four directional flags into an integer direction vector; opposite directions cancel out. <br />
		/// </summary>
		/// <param name="up"></param>
		/// <param name="down"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		private static Vector2 getDirectional(bool up, bool down, bool left, bool right) {
			return new Vector2(left == right ? 0 : left ? -1 : 1, up == down ? 0 : up ? 1 : -1);
		}



		/// <summary>
		///  Block copy between arrays; not implemented.
		/// </summary>
		/// <param name="src"></param>
		/// <param name="srcOffsetBytes"></param>
		/// <param name="dst"></param>
		/// <param name="dstOffsetBytes"></param>
		/// <param name="countBytes"></param>
		internal static void InternalBlockCopy(Array src, int srcOffsetBytes, Array dst, int dstOffsetBytes, int countBytes)
		{
			throw new System.NotImplementedException();
		}

        internal static void DWORDToBigEndian(byte[] block, uint[] x, int digits)
        {
            int i = 0;
            int j = 0;

            while (i < digits)
            {
                block[j + 0] = (byte)((x[i] >> 24) & 0xFF);
                block[j + 1] = (byte)((x[i] >> 16) & 0xFF);
                block[j + 2] = (byte)((x[i] >> 8) & 0xFF);
                block[j + 3] = (byte)(x[i] & 0xFF);
                i++;
                j += 4;
            }
        }

		private static readonly Dictionary<int, string> RoundToFormatStrings = new Dictionary<int,string>();
		/// <summary>
		/// When rounding to a string, this integer value will be the number of digits after the decimal point.
		/// </summary>
		public static int RoundToPlaces = 3;
		public static string VectorItemFormat = "{0}:{1}{2}";
		/// <summary>
		/// Uses a special Format Parameter for the ToString() method for floats that rounds to a number of decimal places (Utils.RoundToPlaces is used here)
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static string RoundToString(this float f) {
			if (!RoundToFormatStrings.ContainsKey(RoundToPlaces)) {
				RoundToFormatStrings.Add(RoundToPlaces, "0.");
                for (int i = 0; i < RoundToPlaces; i++)
                    RoundToFormatStrings[RoundToPlaces] += "0";
			}
			return f.ToString(RoundToFormatStrings[RoundToPlaces]);
		}

		public static string RoundToString(this Vector2 v2) { return "{" + ToVectorFormat(v2.X, 'X', false) + ToVectorFormat(v2.Y, 'Y', true) + "}"; }
		public static string RoundToString(this Vector3 v3) { return "{" + ToVectorFormat(v3.X, 'X', false) + ToVectorFormat(v3.Y, 'Y', false) + ToVectorFormat(v3.Z, 'Z', true) + "}"; }
		private static string ToVectorFormat(float itemValue, char xyzw, bool isLast) {
			return string.Format(VectorItemFormat, xyzw, itemValue.RoundToString(), isLast ? "" : " ");
		}

		/// <summary>
		/// Copies everything that remains in the input Stream to the output Stream.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		public static void CopyStream(Stream input, Stream output) {
			byte[] buf = new byte[1024 * 4];
			int len;
			while ((len = input.Read(buf, 0, buf.Length)) > 0) {
				output.Write(buf, 0, len);
			}

		}
	}


}
