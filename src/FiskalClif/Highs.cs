/*
 * Shows a signed-in LIVE gamer's online high scores. The constructor checks the list index and
 * that the gamer is on that list, gathers friends who are also on it, and fills 20-entry windows
 * for the all-time list and, optionally, the today and this-week lists. Up and down move through
 * the gamer and those friends, refilling every window around the chosen gamertag. A opens a
 * compose message and cancel exits. Draw renders each window with the chosen gamertag in red.
 * FKMenuEntry draws a frame behind the selected menu entry.
 */
#region Using Statements

using System;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using System.Collections.Generic;
using FiskalClif.ScoreMgmt;
using Util;

#endregion



#region HSOnlineScreen

namespace FiskalClif {
	class HSOnlineScreen : GameScreen {

		/// <summary>
		/// Entries per column; fillLists starts the window 10 ranks above the chosen gamertag, so
		/// it sits near the middle.
		/// </summary>
		const int DisplayCount = 20;

// FIELDS ------------------------
		static Color HeadColor = Color.Blue;

		readonly PlayerIndex SigIndex;
		readonly int ListIx;
		readonly bool ShowingDayWeek;
		readonly string Title;        
		/// <summary>
		/// One row per list: row 0 is list ListIx (All Time), and with day/week on, row 1 is
		/// ListIx+1 (Today) and row 2 is ListIx+2 (This Week).
		/// </summary>
		readonly TopScoreEntry[][] Scores;
		readonly List<FriendGamer> Friends = new List<FriendGamer>(4);
		private Texture2D ABtn;	
		private SpriteFont Font,HeadFont;
		private Vector2 TitleLoc;
		/// <summary>
		/// One-element buffer shared by every instance; each lookup writes Tmp[0] and the caller
		/// reads it straight away.
		/// </summary>
		private static readonly TopScoreEntry[] Tmp = new TopScoreEntry[1];
		/// <summary>
		/// -1 selects the signed-in gamer; 0 to Friends.Count-1 selects that friend.
		/// </summary>
		private int FriendListIndex = -1;
		private TimeSpan friendMessageDisplay = TimeSpan.Zero;
		private static readonly TimeSpan FriendMessageDisplayTime = Utils.ThreeSeconds;
		private static readonly string FriendMessage0 = "You may only scroll to your Friends' scores. \nPress A to tell them about Fiskal Clif!";
		private static readonly string FriendMessage = "You have seen all of your Friends' scores. \nPress A to tell more friends about Fiskal Clif!";
		/// <summary>
		/// Sized on first draw of each message and then reused, because both messages are constant.
		/// </summary>
		private static Rectangle RectMsg0 = Rectangle.Empty, RectMsg=Rectangle.Empty;
		private static Vector2 StartLoc = new Vector2(130, 160),ScoreOffset=new Vector2(325, 0),
			StartLoc0=new Vector2(460, 160),ScoreSpacing=new Vector2(0, 21.21f),ListSpacing = new Vector2(345, 0);
		private static readonly string ViralMessage = "I'm trying to save U.S. from fiscal ruin, but I need your help! This game is addictive like fucking tobacco - get Fiskal Clif today so we can pwn the high scoreboard and save AmeriCar! It's on the Indie Marketplace and just 80 msp";
//+++++++++++++++++++++++++++++

	#region Basic
		static TopScoreListContainer HSOn { get { return MyScores.Inst.HSOn; } }

		/// <summary>
		/// Looked up on every access so Update notices when the gamer signs out.
		/// </summary>
		SignedInGamer SIG { get { return Gamer.SignedInGamers[SigIndex]; } }

		/** @param listIndex0 Should be 0, 3, 6, 9 or 10 */
		public HSOnlineScreen(int listIndex0, bool showDayWeek, PlayerIndex sigIndex) {
			SigIndex = sigIndex;
			ListIx = listIndex0;
			ShowingDayWeek = showDayWeek;
			// Accepted: 0, 3 or 6 with or without day/week, and 9 or more only without it; for
			// example 4 throws, and 9 with day/week throws.
			if (ListIx % 3 != 0 && ListIx<9)
				throw new InvalidOperationException("Don't show list index: " + ListIx);
			if (ListIx>=9 && ShowingDayWeek)
				throw new InvalidOperationException("Cannot show Day Week for list index: " + ListIx);

			if (! IsValidGamer(SIG) ) throw new ArgumentException("Can't access LIVE with playerIndex: " + sigIndex);
			// Confirms the gamer has an entry on this list; the page lookup may return a different
			// or null entry.
			HSOn.fillPageThatContainsGamertagFromFullList(listIndex0, Tmp, SIG.Gamertag);
			if (Tmp[0] == null || Tmp[0].Gamertag != SIG.Gamertag)
				throw new ArgumentException("This gamer is not on the high scores: " + SIG.Gamertag);
			Scores = new TopScoreEntry[showDayWeek ? 3 : 1][];
			Scores[0] = new TopScoreEntry[DisplayCount];
			buildFriendsFromList();
			if (showDayWeek) {
				Scores[1] = new TopScoreEntry[DisplayCount];
				Scores[2] = new TopScoreEntry[DisplayCount];
			}
			fillLists(SIG.Gamertag);
			if (listIndex0 < 3) Title = "Easy";
			else if (listIndex0 < 6) Title = "Hard";
			else if (listIndex0 < 9) Title = "Earnings";
			else if (listIndex0 < 11) Title = "Wins";
			else Title = "IDK";
		}
	#endregion

		void buildFriendsFromList() {
			try {
				foreach (FriendGamer c in SIG.GetFriends()) { 
// Friend's score must be on the GT's list.
					HSOn.fillPageThatContainsGamertagFromFullList(ListIx, Tmp, c.Gamertag);
					// Contains keeps a friend from being added twice.
					if (Tmp[0]!=null && Tmp[0].Gamertag==c.Gamertag && ! Friends.Contains(c)) Friends.Add(c);
				}
			} catch (Exception) {}//Need LIVE profile privileges
		}

		void fillLists(string gt) {
			for (int i = 0; i < Scores.GetLength(0); i++) {
				HSOn.fillPageThatContainsGamertagFromFullList(ListIx + i, Tmp, gt);
// Skip this list if requested gamertag isn't on this particular list.
				if (Tmp[0] == null || Tmp[0].Gamertag != gt) continue;
				// Zero-based start of the window: rank 25 gives max(1, 15) - 1 = 14, and rank 5
				// gives max(1, -5) - 1 = 0, the top of the list.
				int firstRank = Math.Max(1, Tmp[0].RankAtLastPageFill - 10) - 1;
				for (int c = 0; c < DisplayCount; c++) {
					// Once a fill leaves Tmp[0] null (past the end of the list), no more fills run
					// and the rest of the row stays null; drawSingleList stops at the first null.
					if (Tmp[0] != null)
						HSOn.fillPageFromFullList(ListIx + i, firstRank + c,Tmp);
					Scores[i][c] = Tmp[0];
				}
			}
		}

		public override void LoadContent() {
			ABtn = Owner.Game.Content.Load<Texture2D>("button-a");
			Font = Owner.Game.Content.Load<SpriteFont>("mainfont0");
			HeadFont = Owner.Game.Content.Load<SpriteFont>("mainfont3");
			// Centres the title horizontally around x = 640.
			TitleLoc = new Vector2(640 - HeadFont.MeasureString(Title).X / 2, 65);
			base.LoadContent();
		}

		public override void HandleInput(InputState input) {
			PlayerIndex pi;
			if (input.IsMenuCancel(SigIndex,out pi)) {
				ExitScreen();
			}else if (input.IsMenuSelect(SigIndex, out pi)) {
				try {//Let's post about the game!
					Guide.ShowComposeMessage(pi, ViralMessage, null);
				} catch {} //if compose message not allowed, show nothing
				
			} else if (input.IsMenuUp(SigIndex) || input.IsMenuDown(SigIndex)) {
				int prev = FriendListIndex;
				// Wraps over -1..Friends.Count-1: with two friends, up from -1 gives -2 + 3 = 1,
				// and down from 1 gives 2 - 3 = -1. With no friends, down from -1 returns to -1,
				// so nothing is refilled.
				FriendListIndex += input.IsMenuUp(SigIndex) ? -1 : 1;
// wrap around through you and your friends.
				if (FriendListIndex < -1) FriendListIndex += Friends.Count + 1;
				else if (FriendListIndex >= Friends.Count) FriendListIndex -= Friends.Count + 1;
				if (FriendListIndex != prev)
					fillLists(FriendListIndex < 0 ? SIG.Gamertag : Friends[FriendListIndex].Gamertag);
// Show a message if scrolling to the bottom of you and your friends.
				if (FriendListIndex == -1) friendMessageDisplay = FriendMessageDisplayTime;
			}
			base.HandleInput(input);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			if (!IsValidGamer(SIG)) ExitScreen();
			// May drop below zero; Draw only tests for a value above zero.
			if (friendMessageDisplay > TimeSpan.Zero) friendMessageDisplay -= gameTime.ElapsedGameTime;
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void Draw(GameTime gameTime) {
			if (!IsExiting) {
				Owner.SpriteBatch.Begin();
				// Three columns shift the background 50 left and widen it by (W + 100) / W. One
				// column shifts it 150 right and narrows it by (W - 300) / W.
				float shiftright = Scores.GetLength(0) > 1 ? -100 : 300;
				Owner.SpriteBatch.Draw(TitleScreen.MenuBG, TitleScreen.MenuBgLoc + Vector2.UnitX*.5f*shiftright, null,
					Color.White*TransitionAlpha, 0, Vector2.Zero,
					new Vector2((TitleScreen.MenuBG.Width-shiftright)/TitleScreen.MenuBG.Width, 1), SpriteEffects.None, 0);
				Owner.SpriteBatch.DrawString(HeadFont, Title, TitleLoc + Vector2.One, Color.Black);
				Owner.SpriteBatch.DrawString(HeadFont, Title, TitleLoc, Color.Blue);
				// With a single column the invite prompt moves 140 pixels left.
				int offsetToUpperRight = Scores.GetLength(0) < 2 ? -140 : 0;
				Owner.SpriteBatch.DrawString(HeadFont, "Invite Friends", new Vector2(741 + offsetToUpperRight, 601), Color.Black);
				Owner.SpriteBatch.DrawString(HeadFont, "Invite Friends", new Vector2(740 + offsetToUpperRight, 600), Color.Green);
				Owner.SpriteBatch.Draw(ABtn, new Rectangle(680 + offsetToUpperRight, 605, 46, 46), Color.White);

				if (!ShowingDayWeek) {
					drawSingleList(Owner.SpriteBatch, Scores[0], StartLoc0, ListIx==6);
				} else {
					for (int i = 0; i < Scores.GetLength(0); i++)
						drawSingleList(Owner.SpriteBatch, Scores[i], StartLoc + ListSpacing*i, ListIx+i==6);
				}
				// The hint appears only when the all-time list holds more than the 20 shown
				// entries.
				if (friendMessageDisplay > TimeSpan.Zero && HSOn.getFullListSize(ListIx)>Scores[0].Length) {
					if (Friends.Count < 1) drawFriendMessage(Owner.SpriteBatch, ref RectMsg0, FriendMessage0);
					else drawFriendMessage(Owner.SpriteBatch, ref RectMsg, FriendMessage);
				}
				Owner.SpriteBatch.End();
			}
			base.Draw(gameTime);
		}

		void drawSingleList(SpriteBatch sb, TopScoreEntry[] list, Vector2 start,bool doShiftOp) {
			// The column at StartLoc is All Time. In single mode the start is StartLoc0, but
			// ShowingDayWeek is false, so it is still All Time.
			string whichDay = ShowingDayWeek && start!=StartLoc ? list == Scores[1] ? "Today" : "This Week" : "All Time";
			int totalEntries = 0;
			if (whichDay == "All Time") totalEntries = MyScores.Inst.HSOn.getFullListSize(ListIx);
			else if (whichDay == "Today") totalEntries = MyScores.Inst.HSOn.getFullListSize(ListIx + 1);
			else if (whichDay == "This Week") totalEntries = MyScores.Inst.HSOn.getFullListSize(ListIx + 2);

			// The lists after the first get a vertical divider 8 pixels to their left.
			if (whichDay!="All Time") Utils.DrawLine(sb,start+Vector2.UnitX*-8,start+new Vector2(-8,440), 2,Color.Black);
			Owner.SpriteBatch.DrawString(Owner.Font, whichDay, start + new Vector2(90, -Owner.Font.LineSpacing * 1.1f), Color.Black);

			string selectedGamertag = FriendListIndex < 0 ? SIG.Gamertag : Friends[FriendListIndex].Gamertag;
			for (int c=0; c<DisplayCount && list[c] != null; c++,start+=ScoreSpacing) {
				Color oneColor = list[c].Gamertag==selectedGamertag ? Color.Red : Color.Black;
				sb.DrawString(Font, list[c].RankAtLastPageFill + ": " + list[c].Gamertag, start, oneColor);
				// For list 6 the score is packed with both tags: score 3 with tags 1 and 2 gives 3
				// << 16 | 1 << 8 | 2 = 196866.
				long score = ! doShiftOp ? list[c].Score : (long)list[c].Score<<16 | list[c].Tags[0]<<8 | list[c].Tags[1];
				string scoreString = score.ToString("N0");
				sb.DrawString(Font, scoreString, start + ScoreOffset - Vector2.UnitX*Font.MeasureString(scoreString).X, oneColor);
			}
			// Drawn one row below the last entry, because start has moved down by ScoreSpacing for
			// each entry drawn.
			sb.DrawString(Font, "(" + totalEntries + " entries)", start + Vector2.UnitX * 40, Color.Blue);
		}

		void drawFriendMessage(SpriteBatch sb, ref Rectangle rect, string msg) {
			// Fully opaque until the last second, then fades by the remaining milliseconds; 500 ms
			// left gives 0.5.
			float fade = friendMessageDisplay > Utils.OneSecond ? 1 : friendMessageDisplay.Milliseconds/1000f;
			if (rect==Rectangle.Empty) {
				Vector2 msgsz = Owner.Font.MeasureString(msg) + 8f * Vector2.One;
				// Centred in the viewport at y = 555, with 4 pixels of padding on each side from
				// the added 8.
				rect = new Rectangle( (int)( (sb.GraphicsDevice.Viewport.Width-msgsz.X)/2 ), 555, (int)msgsz.X, (int)msgsz.Y);
			}
			sb.Draw(Utils.Pixel(sb.GraphicsDevice), rect, Color.White * (fade*0.84f));
			sb.DrawString(Owner.Font, msg, new Vector2(rect.X+4, rect.Y+4), HeadColor * fade);
		}

		#region Nested 
		public static bool IsValidGamer(SignedInGamer sig) {
			// Requires a LIVE sign-in, a non-guest profile and permission for online sessions;
			// Update exits the screen when any of these fails.
			return sig!=null && sig.IsSignedInToLive && ! sig.IsGuest && sig.Privileges.AllowOnlineSessions;
		}
		#endregion
	}
}
#endregion




#region HSMainMenu
namespace FiskalClif {
	class FKMenuEntry : MenuEntry {
		public FKMenuEntry(String text) : base(text) { }
		public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime) {
			if (isSelected) {
				// Scales the frame to the measured text plus 100 by 50 pixels, drawn around
				// Position with TitleScreen.FrameCenter as origin and faded by the transition and
				// selection alpha.
				Vector2 sizeAdj = new Vector2((MeasuredSize.X + 100) / TitleScreen.FrameTex.Width, (MeasuredSize.Y + 50) / TitleScreen.FrameTex.Height);
				screen.Owner.SpriteBatch.Draw(TitleScreen.FrameTex, Position, null, Color.White * (screen.TransitionAlpha * selectionFade), 0, TitleScreen.FrameCenter, sizeAdj, SpriteEffects.None, 0);
			}
			base.Draw(screen, isSelected, gameTime);//draws text
		}
	}
}
#endregion
