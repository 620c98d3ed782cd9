/*
 * Integration tests that drive the game scene frame by frame through Host and Scenes and check its
 * behaviour only through public state, PlayerPrefs, console output and one private field read by
 * reflection. Each test gets its own instance, so the constructor clears PlayerPrefs and reloads
 * the scene before every test. The helpers give shared steps: Flap presses the input and runs one
 * frame, Output captures console text, Segments sorts the level by x, ViewportX turns a world
 * point into screen fractions, and MoveShipTo teleports the ship and lets a few frames react.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyvoNor.Example;
using CyvoNor.Game;
using CyvoNor.Management;
using Rewired;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace CyvoNor.Tests
{
    /// <summary>
    /// Each test starts with fresh PlayerPrefs in the game scene that example/ builds, a few frames in.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// One input player serves every test; a press only counts when a later frame runs.
        /// </summary>
        private static readonly Player s_Input = ReInput.players.GetPlayer( 0 );

        private GameScene g;

        public GameTests()
        {
            PlayerPrefs.DeleteAll();
            Scenes.Register();
            // Load also runs 0.05 seconds, so every test begins a few frames after start-up.
            Load();
        }

        private void Load()
        {
            Host.Load( 1 );
            g = Scenes.Game;
            Scenes.Run( 0.05f );
        }

        private static void Flap()
        {
            s_Input.Press( "Flap" );
            // Running a single frame lets the game read the press right away, so assertions right
            // after Flap already see its effect.
            Host.RunFrame();
        }

        private static string Output( Action action )
        {
            var previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut( output );
            // Debug.Log writes through Console, so anything the game logs during the action ends
            // up in the returned string.
            action();
            Console.SetOut( previous );
            return output.ToString();
        }

        /// <summary>
        /// The active segments from left to right.
        /// </summary>
        private List<GameObject> Segments()
        {
            // Sorting by x makes index 0 the leftmost segment and the last index the one furthest
            // right.
            return g.ActiveSegments().OrderBy( s => s.transform.position.x ).ToList();
        }

        private float ViewportX( Vector3 position )
        {
            // In viewport terms 0 is the left edge of the view and 1 the right edge, so 1.5 lies
            // half a view width past the right edge.
            return g.Camera.WorldToViewportPoint( position ).x;
        }

        private static GameObject Child( GameObject parent, string name )
        {
            // The loop has no bound: a name that is not among the children ends in the list
            // indexer's ArgumentOutOfRangeException, which fails the test.
            for ( int i = 0; ; i++ )
            {
                var child = parent.transform.GetChild( i ).gameObject;
                if ( child.name == name )
                {
                    return child;
                }
            }
        }

        private void MoveShipTo( GameObject target )
        {
            g.Player.transform.position = target.transform.position;
            // The ship only moves instantly; the 0.05 seconds afterwards give the physics steps
            // time to report the overlap.
            Scenes.Run( 0.05f );
        }

        [Fact]
        public void Loader_LoadsTheGameAfterThreeSecondsNotBefore()
        {
            Host.Load( 0 );
            Scenes.Run( 2.95f );
            Assert.Null( Camera.main );
            // 2.95 plus 0.1 gives 3.05 seconds, so the two checks fall on either side of three
            // seconds.
            Scenes.Run( 0.1f );
            Assert.NotNull( Camera.main );
        }

        [Fact]
        public void GameManager_SetsInitDoneCountsPlayTimeAndDrivesTheLevelSpeed()
        {
            var time = typeof( GameManager ).GetField( "m_Time", BindingFlags.Instance | BindingFlags.NonPublic );
            Assert.True( g.State.GetBool( "InitDone" ) );
            g.Manager.ResetTime();
            Scenes.Run( 1.0f );
            // Run advances whole frames, so the expected one second is checked to within 0.01.
            Assert.InRange( (float)time.GetValue( g.Manager ), 0.99f, 1.01f );
            g.Manager.ResetTime();
            Assert.Equal( 0.0f, (float)time.GetValue( g.Manager ) );

            Flap();
            g.Manager.LevelSpeed = 7.0f;
            Scenes.Run( 0.05f );
            // Every segment moves left at the speed that was set, so 7 becomes a velocity of -7.
            Assert.All( Segments(), s => Assert.Equal( -7.0f, s.GetComponent<Rigidbody2D>().velocity.x ) );
        }

        [Fact]
        public void GameStart_FirstFlapStartsTheRunOnce()
        {
            Assert.True( g.TapAnim.activeSelf );
            Flap();
            Assert.False( g.TapAnim.activeSelf );
            Assert.True( g.State.GetBool( "SimulationStart" ) );
            Assert.True( g.Level.ShouldMoveLevel );
            Assert.True( g.Player.MovePlayer );

            // The state machine takes the trigger; a later flap must not set it again.
            g.State.SetBool( "SimulationStart", false );
            Flap();
            Assert.False( g.State.GetBool( "SimulationStart" ) );
        }

        [Fact]
        public void Ship_StillUntilMovingThenFliesWithItsOwnGravityAndFlaps()
        {
            var body = g.Player.GetComponent<Rigidbody2D>();
            // Pause comes before the first flap, so the ship must stay at y 0 with its animation
            // stopped at speed 0.
            s_Input.Press( "Pause" );
            Scenes.Run( 1.0f );
            Assert.True( g.State.GetBool( "Pause" ) );
            Assert.Equal( 0.0f, g.Player.transform.position.y );
            Assert.Equal( 0.0f, g.PlayerAnim.speed );

            // 30 frames hold 25 steps: the first flap's 4.16, then 25 steps of gravity -16.
            Flap();
            Scenes.Run( 0.1f );
            // The speed is set from the velocity before the step's own gravity.
            Assert.Equal( ( body.velocity.y + 0.32f ) * 0.33f, g.PlayerAnim.speed, 4 );
            Scenes.Run( 0.4f );
            Assert.Equal( 4.16f - 8.0f, body.velocity.y, 3 );
            // By now the formula would come out negative, because (-3.84 + 0.32) * 0.33 is below
            // zero; the test expects 0.1 instead.
            Assert.Equal( 0.1f, g.PlayerAnim.speed );
            // The facing is the ship's motion relative to the level, meaning its own velocity plus
            // the level speed along x. Only y is compared.
            var facing = ( body.velocity + Vector2.right * g.Manager.LevelSpeed ).normalized;
            Assert.Equal( facing.y, g.PlayerAnim.transform.right.y, 4 );

            // A later flap gives 8, which the half second of gravity takes back.
            s_Input.Press( "Flap" );
            Scenes.Run( 0.5f );
            Assert.Equal( 4.16f - 8.0f, body.velocity.y, 3 );
        }

        [Fact]
        public void Level_StartsWithOneStartSegmentMovesAtLevelSpeedAndStops()
        {
            var segments = Segments();
            Assert.Equal( "StartSegment(Clone)", segments[0].name );
            Assert.Single( segments, s => s.name == "StartSegment(Clone)" );
            // The level starts filled past the right edge, so spawning does not need a frame
            // before the run can begin.
            Assert.True( ViewportX( segments[segments.Count - 1].GetComponent<LevelSegment>().SegmentBounds.max ) > 1.5f );

            Flap();
            Scenes.Run( 0.05f );
            // -4 is the level speed the scene uses when no test changes it.
            Assert.All( Segments(), s => Assert.Equal( -4.0f, s.GetComponent<Rigidbody2D>().velocity.x ) );
            g.Level.StopLevel();
            var x = segments[0].transform.position.x;
            Scenes.Run( 0.5f );
            // After StopLevel, half a second of frames leaves the leftmost segment exactly where
            // it was.
            Assert.Equal( x, segments[0].transform.position.x );
        }

        [Fact]
        public void Level_SpawnsAndRemovesAtItsEdgesPicksByScoreAndReusesSegments()
        {
            // The ship waits far above, so the score stays 0.
            g.Player.transform.position = new Vector3( -3.0f, 100.0f, 0.0f );
            // Only the level moves; no flap has started the ship.
            g.Level.ShouldMoveLevel = true;
            var reused = Segments()[1];
            Child( reused, "Coin" ).SetActive( false );
            bool returned = false;
            for ( int frame = 0; frame < 720; frame++ )
            {
                // The checks run before the step moves the level, which may move them 0.005 past.
                Host.RunFrame();
                var segments = Segments();
                var first = segments[0].GetComponent<LevelSegment>().SegmentBounds;
                // Together with the next line, this checks that the level spawns only when the
                // right edge of the last segment comes within 1.5.
                Assert.True( ViewportX( segments[segments.Count - 1].GetComponent<LevelSegment>().SegmentBounds.max ) > 1.495f );
                Assert.True( ViewportX( segments[segments.Count - 2].GetComponent<LevelSegment>().SegmentBounds.max ) <= 1.5f );
                // Together with the next line, this checks that a segment is removed only once it
                // lies fully left of -0.5, apart from the start segment.
                Assert.True( ViewportX( first.max ) > -0.505f );
                Assert.True( segments[0].name == "StartSegment(Clone)" || ViewportX( first.min ) <= -0.5f );
                Assert.All( segments.Skip( 1 ), s => Assert.Equal( "EasySegment(Clone)", s.name ) );
                // Across the 720 frames, reused must leave the scene at least once; the final
                // check wants it back and active, with its hidden coin shown again.
                returned |= !reused.activeSelf;
            }

            Assert.True( returned && reused.activeSelf );
            Assert.True( Child( reused, "Coin" ).activeSelf );
        }

        [Fact]
        public void Pickups_OnThePickupsLayerCoinAddsAndHidesGateAddsAndStays()
        {
            var segment = Segments()[1];
            var coin = Child( segment, "Coin" );
            var gate = Child( segment, "Gate" );
            // On layer 0 the coin is ignored, so touching it adds nothing and leaves it visible.
            coin.layer = 0;
            MoveShipTo( coin );
            Assert.Equal( 0, g.Score.score );
            Assert.True( coin.activeSelf );

            MoveShipTo( gate );
            coin.layer = Scenes.PickupsLayer;
            MoveShipTo( coin );
            // The gate and the coin together add 3, and touching the coin hides it while the gate
            // stays active.
            Assert.Equal( 3, g.Score.score );
            Assert.False( coin.activeSelf );
            Assert.True( gate.activeSelf );
        }

        [Fact]
        public void Death_ReportsTheScoreEndsTheRunAndGameOverFollowsTheShake()
        {
            Flap();
            g.Score.score = 5;
            g.Player.transform.position = new Vector3( -3.0f, -4.5f, 0.0f );
            // y -4.5 is a fatal height for the ship, and half a second is enough time for death to
            // be handled.
            Scenes.Run( 0.5f );
            Assert.False( g.Player.gameObject.activeSelf );
            Assert.True( g.State.GetBool( "EndSimulation" ) );
            Assert.Equal( 5, PlayerPrefs.GetInt( "Highscore", 0 ) );
            Assert.False( g.Level.ShouldMoveLevel );
            Assert.All( Segments(), s => Assert.Equal( 0.0f, s.GetComponent<Rigidbody2D>().velocity.x ) );
            Assert.False( g.State.GetBool( "GameOver" ) );
            // GameOver is still false at 0.5 seconds and true by 1.1 seconds, and the camera is
            // back at x 0, z -10.
            Scenes.Run( 0.6f );
            Assert.True( g.State.GetBool( "GameOver" ) );
            Assert.Equal( -10.0f, g.Camera.transform.position.z );
            Assert.Equal( 0.0f, g.Camera.transform.position.x );
        }

        [Fact]
        public void Death_NotWhileInvincibleAndTheBestScoreIsNotLowered()
        {
            PlayerPrefs.SetInt( "Highscore", 9 );
            g.Player.Invincible = true;
            g.Player.transform.position = new Vector3( -3.0f, -4.5f, 0.0f );
            Scenes.Run( 0.1f );
            Assert.True( g.Player.gameObject.activeSelf );
            Assert.False( g.State.GetBool( "EndSimulation" ) );

            g.Player.Invincible = false;
            g.Score.score = 5;
            g.Player.transform.position = new Vector3( -3.0f, 0.0f, 0.0f );
            // The ship is back at a height where it survives before the second drop, this time
            // with Invincible off.
            Scenes.Run( 0.1f );
            g.Player.transform.position = new Vector3( -3.0f, -4.5f, 0.0f );
            Scenes.Run( 0.1f );
            Assert.True( g.State.GetBool( "EndSimulation" ) );
            // A run that scores 5 leaves the stored 9 alone.
            Assert.Equal( 9, PlayerPrefs.GetInt( "Highscore", 0 ) );
        }

        [Fact]
        public void Ads_CountLaunchesAndShowAnAdOnlyAfterSixtySeconds()
        {
            // One launch has been counted, in the constructor's Load.
            Assert.Equal( 1, PlayerPrefs.GetInt( "RateThreshold", 0 ) );
            Assert.Equal( string.Empty, Output( g.Ads.ShowAd ) );
            Scenes.Run( 61.0f );
            Assert.Equal( "Ad shown", Output( g.Ads.ShowAd ).Trim() );
            // A second call right after an ad prints nothing.
            Assert.Equal( string.Empty, Output( g.Ads.ShowAd ) );
        }

        [Fact]
        public void Ads_RateDialogOnceOnTheFifthLaunchWithNoAdInThatCall()
        {
            PlayerPrefs.SetInt( "RateThreshold", 3 );
            // Starting from 3, these two loads bring the launch count to 4 and then 5.
            Load();
            // On the fourth launch, before 60 seconds have passed, nothing is shown.
            Assert.Equal( string.Empty, Output( g.Ads.ShowAd ) );
            Load();
            Scenes.Run( 61.0f );
            // On the fifth launch the rate dialog takes the call and DidRate is stored; the next
            // call shows the ad.
            Assert.StartsWith( "Rate dialog", Output( g.Ads.ShowAd ) );
            Assert.Equal( 1, PlayerPrefs.GetInt( "DidRate", 0 ) );
            Assert.Equal( "Ad shown", Output( g.Ads.ShowAd ).Trim() );
        }

        [Fact]
        public void Restart_GivesAFreshRun()
        {
            Flap();
            // Three seconds with no further flap lets the ship fall and die.
            Scenes.Run( 3.0f );
            g.Score.score = 4;
            // Clearing Reset first means that finding it true later proves Restart set it.
            g.CameraAnim.SetBool( "Reset", false );
            Assert.False( g.Player.gameObject.activeSelf );

            g.Restart();
            var segments = Segments();
            Assert.Single( segments );
            Assert.Equal( 0.0f, segments[0].transform.position.x );
            // After a restart the ship sits at a third of the view width.
            Assert.Equal( g.Camera.ViewportToWorldPoint( new Vector3( 0.33f, 0.5f, 0.0f ) ).x, g.Player.transform.position.x );
            Assert.Equal( 0.0f, g.Player.GetComponent<Rigidbody2D>().velocity.y );
            Assert.True( g.CameraAnim.GetBool( "Reset" ) );
            Assert.False( g.Player.MovePlayer );
            Assert.False( g.Level.ShouldMoveLevel );
            Assert.True( g.TapAnim.activeSelf );
            Assert.Equal( 0, g.Score.score );

            Flap();
            Assert.True( g.Player.MovePlayer );
            Scenes.Run( 0.5f );
            Assert.Equal( 4.16f - 8.0f, g.Player.GetComponent<Rigidbody2D>().velocity.y, 3 );
        }
    }
}
