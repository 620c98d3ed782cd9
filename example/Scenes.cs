// The host's part of Unity for this game: builds the two scenes as the Unity scenes hold them, sets
// the serialized fields as Unity deserializes them, and runs frames. No game logic lives here.
using System.Collections.Generic;
using System.Reflection;
using CyvoNor.Game;
using CyvoNor.Management;
using CyvoNor.UI;
using UnityEngine;

namespace CyvoNor.Example
{
    /// <summary>
    /// The objects of the game scene that the host and the replay button reach.
    /// </summary>
    public sealed class GameScene
    {
        public Camera Camera;
        public Animator CameraAnim;
        public Animator State;
        public GameManager Manager;
        public Score Score;
        public Ads Ads;
        public LevelController Level;
        public GameObject StartSegment;
        public GameObject EasySegment;
        public GameObject HardSegment;
        public PlayerController Player;
        public Animator PlayerAnim;
        public GameStart Start;
        public GameObject TapAnim;

        /// <summary>
        /// The level's active segments, in the order they hang under it.
        /// </summary>
        public List<GameObject> ActiveSegments()
        {
            var found = new List<GameObject>();
            for ( int i = 0; i < Level.transform.childCount; i++ )
            {
                var child = Level.transform.GetChild( i ).gameObject;
                if ( child.activeSelf )
                {
                    found.Add( child );
                }
            }

            return found;
        }

        /// <summary>
        /// What the game over screen's replay button does: the run's objects start afresh.
        /// </summary>
        public void Restart()
        {
            foreach ( var go in new[] { Level.gameObject, Player.gameObject, Start.gameObject, Score.gameObject } )
            {
                go.SetActive( false );
                go.SetActive( true );
            }

            Ads.ShowAd();
            Manager.ResetTime();
        }
    }

    public static class Scenes
    {
        /// <summary>
        /// The layers the project settings name.
        /// </summary>
        public const int PickupsLayer = 8;
        public const int RenderLayer = 9;

        /// <summary>
        /// The game scene once it is loaded, else null.
        /// </summary>
        public static GameScene Game;

        /// <summary>
        /// Registers the layers and the scenes, the splash at build index 0, the game at 1.
        /// </summary>
        public static void Register()
        {
            Host.LayerNames[PickupsLayer] = "Pickups";
            Host.LayerNames[RenderLayer] = "Level";
            Host.Scenes.Clear();
            Host.Scenes.Add( () =>
            {
                Game = null;
                new GameObject( "Loader" ).AddComponent<Loader>();
            } );
            Host.Scenes.Add( BuildGame );
        }

        /// <summary>
        /// Runs frames for that many seconds of game time.
        /// </summary>
        public static void Run( float seconds )
        {
            for ( int i = (int)System.Math.Round( seconds * 60.0f ); i > 0; i-- )
            {
                Host.RunFrame();
            }
        }

        private static void BuildGame()
        {
            var g = new GameScene();
            var camera = Make( "Camera", null, 0.0f, 0.0f );
            camera.transform.position = new Vector3( 0.0f, 0.0f, -10.0f );
            g.Camera = camera.AddComponent<Camera>();
            g.CameraAnim = camera.AddComponent<Animator>();

            var state = Make( "GameState", null, 0.0f, 0.0f );
            g.State = state.AddComponent<Animator>();
            g.Manager = state.AddComponent<GameManager>();
            g.Ads = Set( state.AddComponent<Ads>(), "m_AndroidAdId", "1000000", "m_AndroidUrl", "market://details?id=example.flyer" );
            g.Score = Make( "Score", null, 0.0f, 0.0f ).AddComponent<Score>();

            var coinSfx = Prefab( "CoinSfx" );
            g.StartSegment = Segment( "StartSegment", -10.0f, 20.0f, 0, 0.0f, 0.0f, coinSfx );
            g.EasySegment = Segment( "EasySegment", 0.0f, 10.0f, 0, 0.0f, 4.0f, coinSfx );
            g.HardSegment = Segment( "HardSegment", 0.0f, 10.0f, 3, 1.0f, 3.0f, coinSfx );
            g.Level = Set( Make( "Level", null, 0.0f, 0.0f ).AddComponent<LevelController>(),
                "m_Manager", g.Manager, "m_Camera", g.Camera, "m_Score", g.Score,
                "m_StartSegment", g.StartSegment, "m_Segments", new[] { g.EasySegment, g.HardSegment } );

            var ship = Make( "Ship", null, 0.0f, 0.0f );
            ship.AddComponent<Rigidbody2D>();
            ship.AddComponent<BoxCollider2D>().size = new Vector2( 0.8f, 0.5f );
            var sprite = Make( "ShipSprite", ship.transform, 0.0f, 0.0f );
            g.PlayerAnim = sprite.AddComponent<Animator>();
            g.Player = Set( ship.AddComponent<PlayerController>(),
                "m_Sprite", sprite.transform, "m_DeathSfxs", new[] { Prefab( "DeathSfx" ) }, "m_FlapSfx", Prefab( "FlapSfx" ),
                "m_ExplodeVfxDark", Prefab( "ExplodeDark" ), "m_ExplodeVfxBright", Prefab( "ExplodeBright" ),
                "m_State", g.State, "m_Score", g.Score, "m_Manager", g.Manager, "m_CameraAnim", g.CameraAnim,
                "m_PlayerAnim", g.PlayerAnim, "m_Gravity", -16.0f, "m_FlapForce", 8.0f, "m_FirstFlapForce", 4.16f );

            var start = Make( "GameStart", null, 0.0f, 0.0f );
            g.TapAnim = Make( "TapAnim", start.transform, 0.0f, 0.0f );
            g.Start = Set( start.AddComponent<GameStart>(),
                "m_State", g.State, "m_Level", g.Level, "m_PlayerController", g.Player, "m_TapAnim", g.TapAnim );

            Set( g.Manager, "m_Player", g.Player, "m_Level", g.Level, "m_Controller", state.AddComponent<TouchController>(),
                "m_ShakeDuration", 1.0f, "m_ShakeAmount", 0.3f, "m_LevelSpeed", 4.0f );
            Game = g;
        }

        /// <summary>
        /// A segment prefab with its left edge at left: a blank renderer on the render layer, solid
        /// ground, and where gap is above 0, solid pillars around a gap with a gate and a coin in it.
        /// </summary>
        private static GameObject Segment( string name, float left, float width, int difficulty, float gapY, float gap, GameObject coinSfx )
        {
            var segment = Prefab( name );
            segment.AddComponent<Rigidbody2D>();
            Set( segment.AddComponent<LevelSegment>(), "m_RenderLayerMask", new LayerMask { value = 1 << RenderLayer }, "m_DifficultyLevel", difficulty );
            float middle = left + width * 0.5f;
            var sprite = Make( "Sprite", segment.transform, middle, 0.0f, RenderLayer );
            sprite.AddComponent<Renderer>().size = new Vector3( width, 10.0f, 0.0f );
            Box( Make( "Ground", segment.transform, middle, -4.5f ), width, 1.0f );
            if ( gap > 0.0f )
            {
                float low = gapY - gap * 0.5f, high = gapY + gap * 0.5f;
                Box( Make( "PillarLow", segment.transform, middle, ( low - 4.0f ) * 0.5f ), 1.0f, low + 4.0f );
                Box( Make( "PillarHigh", segment.transform, middle, ( high + 10.0f ) * 0.5f ), 1.0f, 10.0f - high );
                var gate = Make( "Gate", segment.transform, middle, gapY, PickupsLayer );
                Box( gate, 0.5f, gap ).isTrigger = true;
                gate.AddComponent<ScoreGate>();
                var coin = Make( "Coin", segment.transform, middle + 2.0f, gapY, PickupsLayer );
                Box( coin, 1.0f, 1.0f ).isTrigger = true;
                Set( coin.AddComponent<CoinPickup>(), "m_PickupSfx", coinSfx );
            }

            return segment;
        }

        /// <summary>
        /// A prefab: an inactive object that only clones of it bring into play.
        /// </summary>
        private static GameObject Prefab( string name )
        {
            var go = new GameObject( name );
            go.SetActive( false );
            return go;
        }

        private static GameObject Make( string name, Transform parent, float x, float y, int layer = 0 )
        {
            var go = new GameObject( name ) { layer = layer };
            go.transform.SetParent( parent );
            go.transform.position = ( parent == null ? Vector3.zero : parent.position ) + new Vector3( x, y, 0.0f );
            return go;
        }

        private static BoxCollider2D Box( GameObject go, float width, float height )
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2( width, height );
            return box;
        }

        /// <summary>
        /// Sets serialized fields by name, as Unity fills them from the scene file.
        /// </summary>
        private static T Set<T>( T component, params object[] fields )
        {
            for ( int i = 0; i < fields.Length; i += 2 )
            {
                typeof( T ).GetField( (string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( component, fields[i + 1] );
            }

            return component;
        }
    }
}
