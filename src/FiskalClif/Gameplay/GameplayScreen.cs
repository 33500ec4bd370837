/*
 * Runs one race. The constructor sets the time limit, parachute count, car tuning and track from
 * the unlocks and the level index. LoadContent loads the textures, sounds and parallax layers.
 * Each frame, HandleInput turns stick, trigger and key state into steering, boost and parachute
 * use. Update moves the car, pushes it back onto the road, and scrolls the background and
 * collectables by the distance driven. Draw renders the track, items, car and HUD. The race ends
 * on SuccessScreen when time runs out, and on DeathScreen when the car hangs too far past an edge
 * with no 1-up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Util;

namespace FiskalClif.Gameplay
{
	/// <summary>
	/// A GameplayScreen is a ... screen for when you're actually playing the game (racing)
	/// </summary>
	class GameplayScreen : GameScreen
	{
		/// <summary>
		/// Gauge tints indexed by the car's speed class; drawSpeed clamps the index to the last
		/// entry, so classes of 11 and above all use the final grey.
		/// </summary>
		internal static readonly Color[] SpeedClasses =
		{
			new Color(255, 255, 255),
			new Color(76, 255, 166),
			new Color(34, 229, 229),
			new Color(26, 140, 255),
			new Color(119, 51, 255),
			new Color(153, 46, 153),
			new Color(191, 20, 20),
			new Color(140, 35, 35),
			new Color(128, 76, 26),
			new Color(102, 102, 20),
			new Color(76, 76, 76)
		};

		/// <summary>
		/// Boost bar colours: the fill is lerped from StimMinColor (while not charging) toward
		/// StimMaxColor by car.Boost.
		/// </summary>
		private static readonly Color StimMinColor = new Color(150, 229, 150);
		private static readonly Color StimMaxColor = new Color(36, 180, 36);
		/// <summary>
		/// Colour of the money counter, except on frames where cash was just collected, when it
		/// turns white.
		/// </summary>
		private static readonly Color MoneyColor = new Color(18, 179, 18);

		//Texture2Ds
		private Texture2D carTex, stimBG, knobBG, knobTop, flagTex,
			MoneyFrame, SpeedGauge;


		//Other Assets
		private SpriteFont bigFont;


		//Gameplay

		private readonly Car car;

		//Track stuff
		Track track;

		//Fonts, sounds, colors, etc
		SoundEffect[] ItemSfx = new SoundEffect[10];

		//Parachute
		const float EdgeMax = 0.3f;
		/// <summary>
		/// HUD anchors are fractions of the screen; they are multiplied by ScrSize when drawn, so
		/// they follow the viewport size.
		/// </summary>
		static Vector2 StimLoc = new Vector2(0.19f, 0.822f);
		static Vector2 StimKnobLoc = StimLoc + new Vector2(0.25f, -0.002f);
		static Vector2 usableChuteLoc = new Vector2(0.19f, 0.77f);
		static Vector2 OneUpLocInv = new Vector2(0.84f, 0.16f);
		/// <summary>
		/// Both centres start at Vector2.One and are replaced in LoadContent with half the matching
		/// texture size, so the frame and gauge are drawn centred on their anchors.
		/// </summary>
		static Vector2 MoneyFrameCenter = Vector2.One, MoneyLoc = new Vector2(.5f, .14f);
		static Vector2 SpeedGaugeCenter = Vector2.One, TimeLoc = new Vector2(.75f, .08f), SpeedLoc = new Vector2(.2f, .16f);

		/// <summary>
		/// Array length is fixed in the constructor (2, or 3 with unlock 0); LoadContent fills it,
		/// and HandleInput and Update index it, so LoadContent must run first.
		/// </summary>
		Parachute[] Chutes;

		//Items that we're tracking
		//PROBABLY need to be bundled into a class, but then we lose precision
		//and we're working FINE right now, w/ just pos, so a class is an enhancement. Later.
		private readonly List<Vector2>
			Coins = new List<Vector2>(),
			Bills = new List<Vector2>();
		/// <summary>
		/// Each pickup carries an item id that processPickup switches on and that also selects the
		/// sound in ItemSfx.
		/// </summary>
		private readonly List<TrackPickup>
			Pickups = new List<TrackPickup>();
		/// <summary>
		/// Three layers: index 0 holds rocks or trees, and 1 and 2 hold clouds; all are filled in
		/// LoadContent.
		/// </summary>
		ParallaxBackground[] BGLayers = new ParallaxBackground[3];

		//Variables/counters
		readonly TimeSpan PlayTime;
		/// <summary>
		/// Counts down only during normal play; reaching zero sends the player to SuccessScreen.
		/// </summary>
		TimeSpan timeRemaining;
		/// <summary>
		/// Replaced in LoadContent with the real viewport size before any HUD drawing uses it.
		/// </summary>
		Vector2 ScrSize = new Vector2(128,72),
				WheelInput = Vector2.Zero;
		/// <summary>
		/// boost is the per-frame input in 0..1; stimUsage is a 0..1 HUD heat value; edgeHang is a
		/// signed measure of how far the car has pushed past an edge, negative on the left.
		/// </summary>
		float boost = 0, stimUsage, edgeHang = 0;
		/// <summary>
		/// freezeFrames counts Update calls spent past the edge with no 1-up; the death screen
		/// opens once it is used up, after 51 such updates.
		/// </summary>
		int money = 0, runIndex, freezeFrames = 50;

		//Booleans
		bool has1Up = false, colorFrame = false;
		/// <summary>
		/// Set from unlock 2; it picks the stimplus texture and gives the car 1.25 instead of 1 as
		/// its second constructor argument.
		/// </summary>
		readonly bool StimPlus;
		byte curSpeedClass = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public GameplayScreen(int levelIx, PlayerIndex controlPlayer)
		{
			// Level 0 selects the easy track, the 2-minute limit and the easy backgrounds; any
			// other index selects the hard ones and 5 minutes.
			runIndex = levelIx;

			//Init time
			PlayTime = TimeSpan.FromMinutes(runIndex == 0 ? 2 : 5);
			// Utils.QuarterSecond and Utils.HalfSecond are added on top of the limit. PlayTime is
			// readonly, so this second assignment is allowed only because it is in the
			// constructor.
			timeRemaining = PlayTime = Utils.QuarterSecond + Utils.HalfSecond + PlayTime;

			//Init Parachutes
			Chutes = new Parachute[ScoreMgmt.MyScores.Inst.IsUnlocked(0) ? 3 : 2];

			//Init bools
			StimPlus = ScoreMgmt.MyScores.Inst.IsUnlocked(2);

			//Init player car
			car = new Car(0.175f, StimPlus ? 1.25f : 1);

			// Unlock 3 starts the car at speed 0.75.
			if (ScoreMgmt.MyScores.Inst.IsUnlocked(3)) //Bike
				car.Speed = 0.75f;

			car.YPos = Game1.StartingPosition;
			// A tiny physics step with no steering or boost refreshes the car's state at the start
			// position before the first frame.
			car.UpdatePhysics(0.001f, Vector2.Zero, 0);

			// Tracks are shared Game1 instances, so RestartTrack below is called to start the
			// chosen track from the beginning.
			track = runIndex == 0 ? Game1.EasyTrack : Game1.HardTrack;

			TitleScreen.GPScreen = this;
			Game1.RestartTrack();
		}

		public override void LoadContent()
		{
			//Load textures
			carTex = Owner.Game.Content.Load<Texture2D>("car");

			// Unlock 4 replaces the default car texture.
			if (ScoreMgmt.MyScores.Inst.IsUnlocked(4)) //Ameritruck
				carTex = Owner.Game.Content.Load<Texture2D>("ameritruck");

			stimBG = StimPlus ? Owner.Game.Content.Load<Texture2D>("stimplus") :
				Owner.Game.Content.Load<Texture2D>("stimulus");

			MoneyFrame = Owner.Game.Content.Load<Texture2D>("money-surround");
			// The centre is used as the draw origin, so the frame sits centred on MoneyLoc.
			MoneyFrameCenter = 0.5f * new Vector2(MoneyFrame.Width, MoneyFrame.Height);

			SpeedGauge = Owner.Game.Content.Load<Texture2D>("speedgauge");
			SpeedGaugeCenter = 0.5f * new Vector2(SpeedGauge.Width, SpeedGauge.Height);

			knobBG = Owner.Game.Content.Load<Texture2D>("knob-bot");

			knobTop = Owner.Game.Content.Load<Texture2D>("knob-top");

			bigFont = Owner.Game.Content.Load<SpriteFont>("mainfont3");
			flagTex = Owner.Game.Content.Load<Texture2D>("carflag");

			//Parachute init, first
			var chuteTex = Owner.Game.Content.Load<Texture2D>("chute");
			// A single chute texture is shared by every parachute.
			for (var i = 0; i < Chutes.Length; i++)
				Chutes[i] = new Parachute(chuteTex);

			//Then Sounds
			for (byte i = 0; i < ItemSfx.Length; i++)
				ItemSfx[i] = Owner.Game.Content.Load<SoundEffect>("sfx/items" + i);

			//And stuff
			ScrSize = new Vector2(Owner.GraphicsDevice.Viewport.Width,
				Owner.GraphicsDevice.Viewport.Height);

			//Ready for everything else; Clouds and Rocks
			var cloudTex = Owner.Game.Content.Load<Texture2D>("cloud");
			var rockTex1 = Owner.Game.Content.Load<Texture2D>("bgrock");
			var rockTex2 = Owner.Game.Content.Load<Texture2D>("bgrock2");
			// The easy run uses rock textures with wider minimum spacing; the hard run uses a rock
			// and two tree textures packed closer.
			if (runIndex == 0)
			{
				//Easy track

				BGLayers[0] = new ParallaxBackground(0.05f, 100, rockTex1, new Vector2(0.02f, 0.04f));
				BGLayers[0].AddTexture(rockTex2, new Vector2(0.03f, 0.05f));
				BGLayers[0].AddTexture(rockTex1, new Vector2(0.05f, 0.08f));
				BGLayers[0].MinSeparation = new Vector2(0.1f, 0.1f);
			}
			else
			{
				//Hard track
				BGLayers[0] = new ParallaxBackground(0.05f, 80, rockTex1, new Vector2(0.02f, 0.04f));
				BGLayers[0].AddTexture(Owner.Game.Content.Load<Texture2D>("bgtree1"), new Vector2(0.03f, 0.05f));
				BGLayers[0].AddTexture(Owner.Game.Content.Load<Texture2D>("bgtree2"), new Vector2(0.05f, 0.08f));
				BGLayers[0].MinSeparation = new Vector2(0.05f, 0.05f);
			}

			//Clouds come last since they're so dense
			BGLayers[0].InitializeUpdate(100);
			// Cloud layers use the larger first arguments (.25 and .7), compared with 0.05 for the
			// ground layer.
			BGLayers[1] = new ParallaxBackground(.25f, 150, cloudTex, new Vector2(0.05f, 0.05f));
			BGLayers[1].InitializeUpdate(100);
			BGLayers[2] = new ParallaxBackground(.7f, 150, cloudTex, new Vector2(0.1f, 0.1f));
			BGLayers[2].InitializeUpdate(100);

			//Done => base.LoadContent
			base.LoadContent();
		}

		public override void HandleInput(InputState input)
		{
			// Look up inputs for the active player profile.
			var controlPlayer = ControllingPlayer.Value;
			// The controlling player index selects the gamepad and keyboard state slots.
			var playerIx = (int)controlPlayer;

			// Stick and arrow keys are summed, so both can steer at once; the clamp below keeps
			// the total within -1..1.
			WheelInput = input.CurrentGamePadStates[playerIx].ThumbSticks.Left + input.CurrentKeyboardStates[playerIx].GetUDLR();

			WheelInput.X = MathHelper.Clamp(WheelInput.X, -1, 1);
			// Y is negated before clamping, flipping its sign relative to the raw input.
			WheelInput.Y = MathHelper.Clamp(-WheelInput.Y, -1, 1);

			// post1Up is 1 right after a respawn and falls to 0 over about a second, so steering
			// starts disabled and fades back in.
			WheelInput *= 1 - post1Up;

			//some math
			boost = input.CurrentGamePadStates[playerIx].ThumbSticks.Right.Y;

			// The W/S keys, right stick Y and right trigger are summed. For example, 0.6 on the
			// stick plus 0.8 on the trigger clamps to 1, and a downward stick alone clamps to 0.
			boost += input.CurrentKeyboardStates[playerIx].GetWSAD().Y;
			boost += input.CurrentGamePadStates[playerIx].Triggers.Right;

			boost = MathHelper.Clamp(boost, 0, 1);

			//Handle pause input
			if (input.IsPauseGame(ControllingPlayer)
				|| (input.LastGamePadStates[playerIx].IsConnected && !input.CurrentGamePadStates[playerIx].IsConnected))
			{
				// Losing a gamepad that was connected on the previous frame also pauses.
				Owner.AddScreen(new PauseMenu(this), ControllingPlayer);
			}
			//Handle parachute-deploy inputs/chute-use-input
			else if (input.IsNewButtonPress(Buttons.RightShoulder, controlPlayer, out controlPlayer)
				|| input.IsNewButtonPress(Buttons.LeftShoulder, controlPlayer, out controlPlayer)
				|| input.IsNewKeyPress(Keys.Space, controlPlayer, out controlPlayer))
			{
				// A chute only deploys while the car is within the edge limit and the start delay
				// is over. The first usable chute is used, and speed drops to 40% but never below
				// MinSpeed.
				if (Math.Abs(edgeHang) < EdgeMax && initialFrames <= 0)
					for (var i = 0; i < Chutes.Length; i++)
						if (Chutes[i].IsUsable)
						{
							Chutes[i].Activate(car);
							car.Speed = Math.Max(car.MinSpeed, car.Speed * 0.4f);

							break;
						}
			}

			//finalize; call the base implementation
			base.HandleInput(input);
		}

		/// <summary>
		/// Scrolls coins and bills toward the car by the distance driven this frame. Any item the
		/// car touches is collected (coin 1, bill 100) and flashes the counter; items more than 0.1
		/// behind are dropped.
		/// </summary>
		private void updateCollectableMoney(float dist)
		{
			//Coins first
			for (var i = 0; i < Coins.Count; i++)
			{
				//first, move it
				Coins[i] = new Vector2(Coins[i].X, Coins[i].Y - dist);

				if (hitsCar(Coins[i], true))
				{
					// RemoveAt(i--) steps the index back so the element that shifts into slot i is
					// not skipped.
					Coins.RemoveAt(i--);
					money++;
					TitleScreen.PlayCoinSound();
					colorFrame = true;
				}
				else if (Coins[i].Y < -0.1f)
				{
					//played on past the beginning? remove it
					Coins.RemoveAt(i--);
				}
			}

			//Bills
			for (var i = 0; i < Bills.Count; i++)
			{
				//first, move it
				Bills[i] = new Vector2(Bills[i].X, Bills[i].Y - dist);

				// Cash hit tests pass true, so the flag effect's ExtraWidth widens the catch area.
				if (hitsCar(Bills[i], true))
				{
					Bills.RemoveAt(i--);
					money += 100;
					TitleScreen.PlayBillSound();
					colorFrame = true;
				}
				else if (Bills[i].Y < -0.1f)
				{
					//dragged on past the beginning? remove it
					Bills.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Unlike cash, a pickup is tested both where it was and where it moves to. An item that
		/// would jump across the car in one long frame is still caught. Because of the
		/// short-circuit, a hit at the old spot leaves t unmoved.
		/// </summary>
		private void updatePickups(float distDelta)
		{
			for (var i = 0; i < Pickups.Count; i++)
			{
				//movement first
				var t = Pickups[i].Location;
				if (!hitsCar(t, false) && !hitsCar(t = t - Vector2.UnitY * distDelta, false))
				{
					//not time to process it? well, redraw it then
					if (t.Y < -0.1f)
					{
						//passed behind; remove it
						Pickups.RemoveAt(i--);
					}
					else
					{
						//unchanged? STILL redraw it
						Pickups[i] = new TrackPickup(Pickups[i].ItemId, t);
					}
				}
				else
				{
					//Do the item
					processPickup(Pickups[i].ItemId);
					// The pickup is removed whether or not its id matched a case.
					Pickups.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Tests if the car has hit something we're looking for
		/// </summary>
		/// <param name="loc">The item that we're testing hit detection against</param>
		private bool hitsCar(Vector2 loc, bool isCash)
		{
			// Y overlap: false when the hitbox top-left Y is below loc.Y - 0.01, or its
			// bottom-right Y is above loc.Y + 0.015.
			if (car.HitBoxTopLeft.Y < loc.Y - 0.01f ||
				car.HitBoxBotRight.Y > loc.Y + 0.015f)
				return false;

			// Only cash gets the widening; pickups use the plain hitbox.
			var wAdd = isCash ? car.ExtraWidth : 0;

			// Items have a half-width of 0.023. Example: an item at X 0.5 against a hitbox ending
			// at 0.45 misses (0.45 < 0.477). With ExtraWidth 0.03 the edge reaches 0.48 and hits.
			if (car.HitBoxTopLeft.X - wAdd > loc.X + 0.023f ||
				car.HitBoxBotRight.X + wAdd < loc.X - 0.023f)
				return false;

			return true;
		}

		/// <summary>
		/// Runs the process necessary for whatever pickups the player has gotten
		/// </summary>
		private void processPickup(int id)
		{
			// Ids 0 to 9 match the ten sfx/items sounds loaded in LoadContent; the sound is played
			// after the switch for any id.
			switch (id)
			{
				case 0: //slowdown goes in reverse (for pickups)
					// Forces momentum backward to at least -0.01. For example, momentum 0.02
					// becomes min(-0.01, 0.0125) = -0.01.
					car.Momentum = Math.Min(-0.01f, car.Momentum - 0.0075f);
					break;
				case 1: //speedup goes forward (forpickups)
					// Mirror of case 0: momentum becomes at least +0.01 forward.
					car.Momentum = Math.Max(0.01f, car.Momentum + 0.0075f);
					break;
				case 2: //1up
					has1Up = true;
					break;
				case 3: //Inflationator
					car.Effects.Add(new InflationEffect(car));
					break;
				case 4: //Stim Rush
					// Fills the boost meter to its maximum.
					car.Boost = car.BoostMax;
					break;
				case 5: //Brake Check
					car.Speed *= 0.91f;
					break;
				case 6: //Red Tape
					car.Effects.Add(new RedTapeEffect(car));
					break;
				case 7: //Check yer car flag
					car.Effects.Add(new FlagEffect(car));
					break;
				case 8: //oil spill
					car.Effects.Add(new OilSpillEffect(car));
					break;
				case 9: //call the law
					car.Effects.Add(new LawEffect(car));
					break;
				default:
					break;
			}

			//play the effect
			ItemSfx[id].Play(SoundSettingScreen.Volume, 0, 0);
		}

		/// <summary>
		/// White-flash and steering-damp strength after a respawn; set to 1 and decays by dt.
		/// </summary>
		private float post1Up = 0;
		/// <summary>
		/// Start delay in Update calls; it counts down only while this screen is uncovered and
		/// focused. It blocks the clock, physics and parachutes, and animates the timer into place.
		/// </summary>
		private int initialFrames = 160;

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// The branches are exclusive, so each update does only one of: finish, edge death or
			// respawn, start delay, or normal play.
			if (timeRemaining <= TimeSpan.Zero && !IsExiting)
			{
				Owner.AddScreen(new SuccessScreen(runIndex, money), ControllingPlayer);
				ExitScreen();
			}
			else if (Math.Abs(edgeHang) > EdgeMax && !IsExiting)
			{
				if (!has1Up)
				{
					// The post-decrement lets 51 updates pass past the edge before the DeathScreen
					// opens.
					if (freezeFrames-- <= 0)
					{
						// The death screen receives the time still left along with the money.
						Owner.AddScreen(new DeathScreen(runIndex, money, timeRemaining), ControllingPlayer);
						ExitScreen();
					}
				}
				else
				{
					//Respawn
					car.XPos = (track.GetLeftEdge(car.YPos + 0.1f) +
						track.GetRightEdge(car.YPos + 0.1f)) / 2;
					// Respawn re-centres the car across the track 0.1 ahead and clears momentum.
					// It cuts speed to a third and consumes the 1-up. Resetting edgeHang keeps the
					// death branch from firing again on the next update.
					car.Momentum = 0;
					car.Speed *= 0.333333f; //1/3
					has1Up = false;
					post1Up = 1.0f;
					edgeHang = 0;

					// Sound 2 is the same one played when the 1-up pickup (id 2) is collected.
					ItemSfx[2].Play(SoundSettingScreen.Volume, 0, 0);
				}
			}
			else if (initialFrames > 0)
			{
				// Being paused or covered freezes the start countdown.
				if (!coveredByOtherScreen && !otherScreenHasFocus)
					initialFrames--;
			}
			else if (!otherScreenHasFocus && !coveredByOtherScreen && !IsExiting)
			{
				//Update clock
				timeRemaining -= gameTime.ElapsedGameTime;
				// Physics, edge decay, effect timers and chute animations all advance by this dt.
				var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

				//Play with colors
				colorFrame = false;
				if (post1Up > 0)
					post1Up = Math.Max(0, post1Up - dt);

				//Anim curr
				var prevCarY = car.YPos;
				// prevCarY is captured first so the distance driven this frame can scroll the
				// background, cash and pickups.
				car.UpdatePhysics(dt, WheelInput, boost);

				//Level clamping
				var leftEdge = track.GetLeftEdge(car.YPos + 0.1f);
				var rightEdge = track.GetRightEdge(car.YPos + 0.1f);

				//We skip this if the car is recovering and iterating back & forth
				var leftEdgeErr = car.HitBoxTopLeft.X - leftEdge;
				// A negative leftEdgeErr means the hitbox sticks out past the left edge; a
				// positive rightEdgeErr means it sticks out past the right edge.
				var rightEdgeErr = car.HitBoxBotRight.X - rightEdge;

				// The car is pushed back by 1.001 times the overlap, so it ends just inside the
				// edge. edgeHang builds up while the car keeps pressing on one side. If it hits
				// the other side first, edgeHang restarts at half the new error: for example,
				// -0.05 plus an error of -0.02 gives -0.07, but +0.05 gives -0.01. With no
				// contact, edgeHang decays by 2·dt of itself each update and snaps to 0 below
				// 0.001.
				if (leftEdgeErr < 0)
				{
					//run the car off the road
					car.XPos -= leftEdgeErr * 1.001f;
					edgeHang = (edgeHang <= 0) ? edgeHang + leftEdgeErr : (leftEdgeErr * 0.5f);
				}
				else if (rightEdgeErr > 0)
				{
					//run the car off te road
					car.XPos -= rightEdgeErr * 1.001f;
					edgeHang = (edgeHang >= 0) ? edgeHang + rightEdgeErr : (rightEdgeErr * 0.5f);
				}
				else if (Math.Abs(edgeHang += -edgeHang * 2 * dt) < 0.001f)
					edgeHang = 0; //round down to the nearest zero

				//Effects time
				Vibrator.Pulse(ControllingPlayer.Value,
					Math.Min(1, Math.Abs(edgeHang * 2) / EdgeMax),
					Utils.EasySigmoid(float.Epsilon + (car.Speed - car.MinSpeed) * 0.25f, 0, 0.5f));

				//Anim track
				foreach (var bge in BGLayers)
					bge.Update(car.YPos - prevCarY);

				//Frontground logic
				updateCollectableMoney(car.YPos - prevCarY);
				// Both lists move by the same forward distance as the background layers.
				updatePickups(car.YPos - prevCarY);

				//Car renderings
				car.UpdateEffects(dt);

				//Speed ticker
				curSpeedClass = car.SpeedClass;
				// The track appends new coins, bills and pickups into these lists based on the
				// car's position and speed class.
				track.AppendNewItems(car.YPos, curSpeedClass, Coins, Bills, Pickups);

				//Parachutes
				for (var i = 0; i < Chutes.Length; i++)
				if (!Chutes[i].IsUsable && Chutes[i].IsActive)
					Chutes[i].UpdateAnimation(dt);
			}
			//done => base.Update
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Draw order is background, track, cash, pickups, flags, car, effect icons, HUD, then the
		/// respawn flash, so later layers cover earlier ones.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			Owner.SpriteBatch.Begin();

			// Background layers come first so everything else draws over them.
			for (var i = 0; i < BGLayers.Length; i++) BGLayers[i].Draw(Owner.SpriteBatch);

			var dims = new Vector2(Owner.GraphicsDevice.Viewport.Width,
				Owner.GraphicsDevice.Viewport.Height);

			//Things I use twice should be a tad easier to read
			var carWidth = dims.X * Car.CarSize.X;
			// The track scrolls horizontally: the car sits at a fixed 20% of screen width, and its
			// lateral XPos is scaled by screen height.
			var carHeight = dims.Y * Car.CarSize.Y;

			//Find center
			var carLoc = new Vector2(CarScreenPos * dims.X - carWidth / 2,
				dims.Y * car.XPos - carHeight / 2);

			// carMul scales the texture to CarSize of the viewport. The origin at the texture's
			// left-middle is offset back by half the scaled height, so the car rotates about that
			// point while staying at carLoc.
			var carMul = new Vector2(carWidth / carTex.Width, carHeight / carTex.Height);
			var CarOrigin = Vector2.UnitY * carTex.Height / 2;

			// Cash and pickups are drawn after the track so they sit on top of it.
			track.Draw(Owner.SpriteBatch, car.YPos, curSpeedClass, Owner.Font);

			//draw the effects
			foreach (var loc in Coins)
			{
				Track.DrawMoney(Owner.SpriteBatch, true, loc);
			}

			foreach (var loc in Bills)
			{
				Track.DrawMoney(Owner.SpriteBatch, false, loc);
			}

			foreach (var loc in Pickups)
			{
				Track.DrawItem(Owner.SpriteBatch, loc.ItemId, loc.Location, 1);
			}

			//Flags
			if (car.ExtraWidth > 0)
			{
				// Flags are drawn above and below the car, flipped vertically for the lower one.
				// Their spread grows with ExtraWidth, which also widens cash pickup.
				Owner.SpriteBatch.Draw(flagTex, carLoc - Vector2.UnitY * (flagTex.Height * car.ExtraWidth * 9.090909f),
					null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
				Owner.SpriteBatch.Draw(flagTex, carLoc + Vector2.UnitY * (flagTex.Height * car.ExtraWidth * 10f),
					null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.FlipVertically, 0);
			}

			//the car
			Owner.SpriteBatch.Draw(carTex, carLoc + CarOrigin * carMul.Y, null, Color.White,
				MathHelper.PiOver4 * Math.Min(1, edgeHang / EdgeMax), CarOrigin, carMul, SpriteEffects.None, 0);

			// Effect icons get the car's position as a fraction of the screen.
			drawCarEffects(Owner.SpriteBatch, carLoc / dims);

			//GUI
			drawGUI(Owner.SpriteBatch);

			// After a respawn, the screen is washed with white that fades as post1Up falls.
			if (post1Up > 0)
				Owner.SpriteBatch.FillViewport(Color.White * post1Up);

			Owner.SpriteBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// stimUsage is updated here once per Draw call, not scaled by elapsed time. At full boost
		/// it rises 1/60 per call, reaching 1 after 60 draws, and it falls at the same rate when
		/// boost is released.
		/// </summary>
		private void drawGUI(SpriteBatch sb)
		{

			//little boost update code
			if (boost > 0)
				stimUsage = Math.Min(1, stimUsage + 1 / 60f * boost);
			else if (stimUsage > 0)
				stimUsage = Math.Max(0, stimUsage - 1 / 60f);

			//color first
			var stimColor = Color.Lerp(Color.White, Color.Red, stimUsage); //boost = 1
			// The knob and frame turn redder as stimUsage approaches 1.
			drawBoostimulus(sb, stimColor);


			//draw the chutes
			var chuteUseLoc = usableChuteLoc;

			//available chutes
			for (var i = 0; i < Chutes.Length; i++, chuteUseLoc += Vector2.UnitX * 0.05f)
			{
				// Usable chutes show as one-third-scale icons spaced 0.05 of screen width apart. A
				// deployed chute draws its animation instead, and a finished one draws nothing.
				if (Chutes[i].IsUsable)
					Owner.SpriteBatch.Draw(Chutes[i].Tex, ScrSize * chuteUseLoc, null, Color.White,
						0, Vector2.Zero, 0.333f, 0, 0);
				else if (Chutes[i].IsActive)
					Chutes[i].Draw(Owner.SpriteBatch);
			}

			//coin/point count
			var coinsString = $"${money}";
			// The half-size of the measured text is the draw origin, so the text centres on the
			// frame. The black copy drawn 2 px down-right acts as a shadow, and the text shrinks
			// to 0.9 from 100000 up.
			var moneyMeasure = bigFont.MeasureString(coinsString) - Vector2.UnitY * 10;

			//Frames
			Owner.SpriteBatch.Draw(MoneyFrame, ScrSize * MoneyLoc, null,
				Color.White, 0, MoneyFrameCenter, 1, SpriteEffects.None, 0);

			//Text
			Owner.SpriteBatch.DrawString(bigFont, coinsString, ScrSize * MoneyLoc + Vector2.One * 2, Color.Black * 0.9f,
				0, .5f * moneyMeasure, money < 100000 ? 1 : 0.9f, SpriteEffects.None, 0);
			// colorFrame is set when cash is collected and cleared at the start of the next normal
			// update, so the white flash lasts one update.
			Owner.SpriteBatch.DrawString(bigFont, coinsString, ScrSize * MoneyLoc, colorFrame ? Color.White : MoneyColor,
				0, .5f * moneyMeasure, money < 100000 ? 1 : 0.9f, SpriteEffects.None, 0);

			//speedo
			drawSpeed(Owner.SpriteBatch);

			//1up
			if (has1Up)
				Track.DrawItem(Owner.SpriteBatch, 2, OneUpLocInv, 1.2f);

			//time left
			drawSurviveTime();
		}

		/// <summary>
		/// During the start delay the label slides from (600, 340) toward its HUD anchor. It holds
		/// there while initialFrames is 100 or more and is halfway at 50.
		/// </summary>
		private void drawSurviveTime()
		{
			Vector2 timeDrawLoc = ScrSize * TimeLoc;

			if (initialFrames > 0)
				timeDrawLoc = Vector2.Lerp(new Vector2(600, 340), ScrSize * TimeLoc, 1 - Math.Min(1, initialFrames / 100f));

			// Formats as m:ss, padding seconds; for example, 65 seconds gives "1:05".
			var timer = "" + timeRemaining.Minutes + (timeRemaining.Seconds < 10 ? ":0" : ":") + timeRemaining.Seconds;
			var tColor = Color.Black;
			// Under 11 seconds the timer blinks, red for the second half of each second.
			if (timeRemaining.TotalSeconds < 11)
				tColor = timeRemaining.Milliseconds < 500 ? Color.Black : Color.Red;

			// The red blink draws at (600, 340) at 1.5 scale, and the two white copies around it
			// form an outline.
			Vector2 timerLoc = tColor == Color.Red ? new Vector2(600, 340) : timeDrawLoc + ScrSize * new Vector2(0.0075f, 0.035f);
			var scaleSize = tColor == Color.Black ? 1.1f : 1.5f;

			Owner.SpriteBatch.DrawString(Owner.Font, "Survive for:", timeDrawLoc, Color.Black * 0.9f,
				0, Vector2.Zero, 0.8f, 0, 0);

			Owner.SpriteBatch.DrawString(bigFont, timer, timerLoc + Vector2.One * 2, Color.White,
				0, Vector2.Zero, scaleSize, 0, 0);

			Owner.SpriteBatch.DrawString(bigFont, timer, timerLoc - Vector2.One * 1, Color.White,
				0, Vector2.Zero, scaleSize, 0, 0);

			Owner.SpriteBatch.DrawString(bigFont, timer, timerLoc, tColor,
				0, Vector2.Zero, scaleSize, 0, 0);
		}

		/// <summary>
		/// The needle is a 70×2 stretched pixel with its origin at the left-middle, so it pivots at
		/// the gauge centre. Its angle is the sigmoid of speed above minimum, times a full turn,
		/// offset by three-quarters of pi.
		/// </summary>
		private void drawSpeed(SpriteBatch sb)
		{
			//speedometry
			float theta = Utils.EasySigmoid(car.Speed - car.MinSpeed) * MathHelper.TwoPi;

			var pixel = sb.GraphicsDevice.Pixel();
			var sLoc = ScrSize * SpeedLoc;
			// The gauge tint comes from SpeedClasses, with the index clamped to the table.
			var co = SpeedClasses[Math.Min(SpeedClasses.Length - 1, curSpeedClass)];
			sb.Draw(SpeedGauge, sLoc, null, co, 0, SpeedGaugeCenter, 1, SpriteEffects.None, 0);
			sb.Draw(pixel, sLoc, null, Color.Black,
				theta + MathHelper.PiOver2 + MathHelper.PiOver4, Vector2.UnitY * 0.5f, new Vector2(70, 2), SpriteEffects.None, 0);
		}

		//Middle drawing sections
		const float CarScreenPos = 0.2f;

		private void drawBoostimulus(SpriteBatch sb, Color stimColor)
		{
			// The bar is 255 px wide per unit of car.Boost and 0.038889 of screen height tall,
			// inset 1 px right and 2 px down from the stim anchor.
			var boostBarLoc = new Rectangle((int)(ScrSize.X * StimLoc.X) + 1,
				(int)(ScrSize.Y * StimLoc.Y) + 2, (int)(255 * car.Boost), (int)(ScrSize.Y * 0.038889f));
			// While the boost is recharging, the frame and knob turn grey, and the fill starts its
			// lerp from grey instead of StimMinColor.
			var stimSideColor = !car.BoostCharging ? stimColor : Color.Gray;
			var minColor = car.BoostCharging ? stimSideColor : StimMinColor;
			var pixel = sb.GraphicsDevice.Pixel();

			sb.Draw(pixel, boostBarLoc, Color.Lerp(minColor, StimMaxColor, car.Boost));
			sb.Draw(stimBG, ScrSize * StimLoc, stimSideColor);
			sb.Draw(knobBG, ScrSize * StimKnobLoc, stimSideColor);
			// The knob cap rises by 0.02 of screen height per unit of boost input, and the "R"
			// label follows it at quarter brightness.
			var loc = ScrSize * (StimKnobLoc + Vector2.UnitY * (-0.02f * boost));
			sb.Draw(knobTop, loc, stimSideColor);
			loc.X += 14;
			loc.Y += 7;
			sb.DrawString(bigFont, "R", loc, new Color(stimSideColor.ToVector3() * 0.25f));
		}

		/// <summary>
		/// Effect icons are stacked in columns of three behind the car. i/3 selects a column 0.024
		/// further back, and i%3 selects a row offset of -3, -1 or 1 times 0.018. For example, i =
		/// 4 lands at (-0.048, -0.018) from the car.
		/// </summary>
		private void drawCarEffects(SpriteBatch sb, Vector2 carLoc)
		{
			for (var i = 0; i < car.Effects.Count; i++)
			{
				var xtraVal = (i / 3);
				var yVal = (i % 3) * 2 - 3;

				//screw players with 40 effects on the screen
				//but pos is pos; goes OUTWARD with additional effects, looks AMAZING -- design loophole
				Vector2 effectLoc = carLoc + new Vector2(-0.024f * (1 + xtraVal), yVal * 0.018f);

				//Textures (items) are ALWAYS used in landscape mode, so we must swap the axis
				Track.DrawItem(sb, car.Effects[i].Id, new Vector2(effectLoc.Y, effectLoc.X), 0.5f);
				//duration bars
				var pixel = sb.GraphicsDevice.Pixel();
				// Each duration bar is a white 2 px line over a dark 2 px line, both 32 px wide
				// times the effect's CompletionRatio.
				sb.Draw(pixel, effectLoc * ScrSize + new Vector2(-12, 16),
					null, Color.White, 0, Vector2.Zero, new Vector2(32 * car.Effects[i].CompletionRatio, 2), SpriteEffects.None, 0);
				sb.Draw(pixel, effectLoc * ScrSize + new Vector2(-12, 18),
					null, Color.Black * 0.8f, 0, Vector2.Zero, new Vector2(32 * car.Effects[i].CompletionRatio, 2), SpriteEffects.None, 0);
			}
		}

		/// <summary>
		/// A chute is usable while DeployLoc is zero. Activate moves it to a non-zero X, so it
		/// becomes active until its open and fall-back timers run out, and it is not usable again
		/// within this class.
		/// </summary>
		private class Parachute
		{
			/// <summary>
			/// Opening lasts 0.35 seconds of dt, then falling back lasts 1.1 seconds.
			/// </summary>
			const float OpenTimeAmt = 0.35f, FallBackAmt = 1.1f;

			public readonly Texture2D Tex;
			public Vector2 DeployLoc = Vector2.Zero;
			private readonly Vector2 TexOrigin;

			float OpenTime = OpenTimeAmt, FallBackTime = FallBackAmt;
			public Parachute(Texture2D chuteTex)
			{
				Tex = chuteTex;
				TexOrigin = new Vector2(Tex.Width, Tex.Height) / 2;
			}

			/// <summary>
			/// Activate always sets X to 230.4, so an activated chute never reads as usable again.
			/// </summary>
			public bool IsUsable => DeployLoc == Vector2.Zero;

			public bool IsActive => !IsUsable && FallBackTime > 0;

			/// <summary>
			/// Only the open timer runs first; the fall-back timer starts once it reaches zero or
			/// below.
			/// </summary>
			public void UpdateAnimation(float dt)
			{
				if (!IsActive)
					throw new InvalidOperationException("Don't call UpdateAnimation unless IsActive is true!");

				if (OpenTime > 0)
					OpenTime -= dt;
				else
					FallBackTime -= dt;
			}

			/// <summary>
			/// Draw and UpdateAnimation throw unless the chute is active; the callers check
			/// IsActive before calling them.
			/// </summary>
			public void Draw(SpriteBatch sb)
			{
				if (!IsActive)
					throw new InvalidOperationException("Don't call Draw unless IsActive is true!");

				//Scale step 1: linear, scale step 2: easy-in
				var n = 1 - Math.Max(0, OpenTime) / OpenTimeAmt;
				// n rises from 0 to 1 while opening. Width reaches full size when n is 1/6, and
				// height eases in as n squared.
				var scale = new Vector2(Math.Min(1, n * 6), n * n);

				// While opening, the chute drifts up to 80 px left. It then slides left at
				// 272.72726 px per second, about 300 px over the full 1.1 second fall-back.
				var curPos = DeployLoc - Vector2.UnitX * (272.72726f * (FallBackAmt - FallBackTime) + n * 80);

				sb.Draw(Tex, curPos, null, Color.White, 0, TexOrigin, scale, 0, 0);
			}

			internal void Activate(Car c)
			{
				// The deploy point is in fixed pixels, with the lateral position scaled by 720
				// rather than by ScrSize.
				DeployLoc = new Vector2(230.4f, c.XPos * 720);
			}
		}
	}
}
