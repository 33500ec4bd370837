/*
 * Loads a cutscene from XML and plays it as a timed sequence: a Scene holds a background texture
 * and an ordered list of SceneEvents, and moves to the next event only once the current one
 * reports complete. Each event runs on its own clock with a start and a duration, and owns text
 * and sound items that wait out their own delay before showing a bubble or playing once. All
 * constructors share one XmlReader, and each one reads up to its own closing tag. Reset rewinds
 * every level so the scene can replay.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Util;
using System.Xml;
using Microsoft.Xna.Framework.Input;

namespace FiskalClif
{
    class Scene
    {
        public readonly Texture2D Background;

        readonly string BackgroundSource;
        /// <summary>
        /// Played in list order; every event before eventIx is already complete.
        /// </summary>
        List<SceneEvent> Events = new List<SceneEvent>();
        int eventIx = 0;

        public Scene( XmlReader xml, Game g ) {
            while( xml.Read() ) {
                if( xml.NodeType == XmlNodeType.Element ) {
                    // SceneEvent's constructor reads through its own </event>, so this loop
                    // resumes after it.
                    if( xml.Name == "scene" ) {
                        BackgroundSource = xml[ "source" ];
                        Background = g.Content.Load<Texture2D>( BackgroundSource );
                    } else if( xml.Name == "event" ) 
                        Events.Add( new SceneEvent( xml, g ) );

                } else if( xml.NodeType == XmlNodeType.EndElement ) {
                    // Stops at </scene> so the caller's reader sits just past this scene.
                    if( xml.Name == "scene" )  return;
                }
            }
        }

        /// <summary>
        /// A scene with no events is finished from the start.
        /// </summary>
        public bool IsFinished { get { return eventIx >= Events.Count; } }
        /// <summary>
        /// The index moves on at the next Update, when the skipped event reports complete.
        /// </summary>
        public void SkipToNext() {
            if( !IsFinished ) Events[eventIx].SkipEvent();
        }

        public void Reset() {
            eventIx = 0;
            foreach ( var e in Events ) e.Reset();
        }

        public void Update( float secs ) {
            if ( !IsFinished) {
                // Only the current event gets time; later events stay at a running time of 0.
                Events[eventIx].Update( secs );
                if ( Events[eventIx].IsComplete ) eventIx++;
            }
        }

        /// <summary>
        /// Earlier events are complete and later ones sit at 0, below a Start of at least
        /// float.Epsilon, so at most the current event draws.
        /// </summary>
        public void Draw( SpriteBatch spb ) {
            foreach( var e in Events )
                if( e.IsActive ) e.Draw( spb );
        }
    }

    class SceneEvent
    {
        readonly float Start, MaxDuration;

        float runningTime = 0f;
        List<EventItem> EventItems = new List<EventItem>( 2 );

        public SceneEvent( XmlReader xml, Game g) {
            if( xml.Name != "event" ) throw new Exception( "Not an Event tag" );

            // Attributes are in milliseconds, e.g. start="1500" duration="3000" gives Start 1.5
            // and MaxDuration 3.0.
            Start = ( (xml[ "start" ]==null)? 0 : int.Parse( xml[ "start" ] ) ) /1000f;
            MaxDuration = ( (xml[ "duration" ] == null) ? 0 : int.Parse( xml[ "duration" ] ) ) / 1000f ;
            // Text pos and width are fractions of the screen: on 800x600, a parsed pos of (0.5,
            // 0.25) gives (400, 150) and a width of 0.5 gives 400 pixels.
            Vector2 Viewport = new Vector2( g.GraphicsDevice.Viewport.Width, 
                                            g.GraphicsDevice.Viewport.Height );
            var Font = g.Content.Load<SpriteFont>( Story.DefaultFont );

            while( xml.Read() ) {
                if( xml.NodeType == XmlNodeType.Element ) {
                    // The source attribute is the displayed text itself, not an asset name.
                    if( xml.Name == "text" )
                        EventItems.Add( 
                            new EventText( xml[ "source" ], 
                            ( ( xml[ "delay" ] == null ) ? 0 : int.Parse( xml[ "delay" ] ) ) / 1000f,
                             Font, Viewport * Utils.ParseVector2( xml["pos"] ), 
                             Viewport.X * Utils.ParseFloat( xml[ "width" ] ) ) );
                    else if( xml.Name == "sound" )
                        EventItems.Add( new EventSound( xml[ "source" ], 
                            ( ( xml[ "delay" ] == null ) ? 0 : int.Parse( xml[ "delay" ] ) ) / 1000f, g ) );
                    else throw new InvalidOperationException( "Unknown tag at Event-level: " + xml.Name );

                } else if( xml.NodeType == XmlNodeType.EndElement && xml.Name == "event" ) {
                    break;
                }
            }

            // Prevents zero Start time - can't use the same 0f flag for both !complete and 
            //  !active because we'll get an event that constantly prints the same text.
            Start = Math.Max( Start, float.Epsilon );
        }

        /// <summary>
        /// With Start 1.5 and MaxDuration 3.0, the event is active while running time is within
        /// [1.5, 4.5] and complete once it passes 4.5.
        /// </summary>
        public bool IsActive { get { return runningTime >= Start && !IsComplete; } }
        public bool IsComplete { get { return runningTime > Start + MaxDuration; } }

        /// <summary>
        /// Pushes the clock past any end time, so the event is complete and no longer active.
        /// </summary>
        public void SkipEvent() { runningTime = float.MaxValue; }

        public void Reset() {
            runningTime = 0f;
            foreach ( var et in EventItems ) et.Reset();
        }

        public void Update( float secs ) {
            runningTime += secs;
            // Items only tick while active, so their delays count from when the event starts.
            if ( IsActive ) {
                foreach ( var ei in EventItems) ei.Update( secs );
            }
        }

        public void Draw( SpriteBatch spb ) {
            if( !IsActive ) return;
            foreach( var et in EventItems )
                if( et as EventText != null ) ( et as EventText ).Draw( spb );
        }
    }

    abstract class EventItem
    {
        readonly string Source;
        readonly float CountdownTime;
        /// <summary>
        /// Counts down to 0 and is read by subclasses to decide when to act; CountdownTime keeps
        /// the first value for Reset.
        /// </summary>
        internal float StartCountdown;
        public EventItem( string source, float startTimeSecs ) {
            Source = source;
            CountdownTime = StartCountdown =  startTimeSecs;
        }

        public virtual void Reset() {
            StartCountdown = CountdownTime;
        }

        public virtual void Update( float elapsedSecs ) {
            if( StartCountdown > 0f ) StartCountdown = Math.Max( 0f, StartCountdown - elapsedSecs );
        }
    }

    class EventText : EventItem
    {
        readonly string MeasuredText;
        readonly SpriteFont Font;
        readonly Rectangle BubbleBounds;
        readonly Vector2 Position;

        public EventText( string source, float startTime, SpriteFont renderFont, 
                Vector2 pos, float pixelWidth ) : base( source, startTime ) {
            MeasuredText = source;
            Font = renderFont;
            // Passes the text by ref, so MeasuredText becomes the wrapped text with line breaks.
            Vector2 bubbleSize = TextBox.MeasureTextBox( Font, ref MeasuredText, pixelWidth, 1 );
            Position = pos;
            // Pads the text by BorderWidth on each side: at (100, 50) with text measuring 200x48,
            // the bubble is (80, 42, 240, 64).
            BubbleBounds = new Rectangle( (int)( pos.X - BorderWidth.X ), (int)( pos.Y - BorderWidth.Y ), 
                (int)( bubbleSize.X + 2 * BorderWidth.X ), (int)( bubbleSize.Y + 2 * BorderWidth.Y ) );
        }
        public override void Update( float elapsedSecs ) {
            base.Update( elapsedSecs );
        }

        public void Draw( SpriteBatch spb ) {
            if( StartCountdown <= 0f ) {
                spb.Draw( Story.BubbleTex, BubbleBounds, Color.White * .9f );
                spb.DrawString( Font, MeasuredText, Position, Color.Black );
            }
        }
        /// <summary>
        /// Static fields are set before any instance constructor runs, so the constructor above can
        /// use this.
        /// </summary>
        static readonly Vector2 BorderWidth = new Vector2( 20, 8 );
    }

    class EventSound : EventItem
    {
        readonly SoundEffect SFX;
        /// <summary>
        /// Makes the sound play only once per run; Reset clears it.
        /// </summary>
        bool Played=false;
        public EventSound( string source, float startTime, Game g ) : base( source, startTime ) {
            SFX = g.Content.Load<SoundEffect>( source );
        }

        public override void Reset() {
            base.Reset();
            Played = false;
        }

        public override void Update( float elapsedSecs ) {
            base.Update( elapsedSecs );
            if( !Played && StartCountdown <= 0f ) {
                Played = true;
                SFX.Play( SoundSettingScreen.Volume, 0f, 0f );
            }
        }
    }

}
