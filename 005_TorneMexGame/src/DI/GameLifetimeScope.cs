/*
 * Scene-level composition root. It holds Inspector-assigned asset references and exposes them as
 * internal read-only properties for the per-area registration extensions. When VContainer builds
 * this scope, Configure registers a signal bus, the scene loader and the save system. It then
 * calls each area extension, passing this scope so each one can pull the assets it needs.
 */
using System.Collections.Generic;
using TorneMex.Cards.Audio;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Data;
using TorneMex.Core.Events;
using TorneMex.Core.Input;
using TorneMex.Core.Player;
using TorneMex.Core.Pooling;
using TorneMex.Core.SceneManagement;
using TorneMex.Core.Save;
using TorneMex.Game.Audio.Player;
using TorneMex.Game.Damage;
using TorneMex.Game.Enemies.Audio;
using TorneMex.Game.Data;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Milestones.Data;
using TorneMex.Game.Run.Audio;
using TorneMex.Game.Run.Data;
using TorneMex.Game.SlowMo;
using TorneMex.UI.Audio;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    public sealed class GameLifetimeScope : LifetimeScope
    {
        /// <summary>
        /// Initialized to an empty list so the enemy definitions registered for animation are never
        /// null, even if nothing is assigned in the Inspector.
        /// </summary>
        [SerializeField] private List<EnemyDefinitionSO> _enemyDefinitions = new();

        [SerializeField] private LevelingConfigSO _levelingConfig;
        [SerializeField] private MilestoneCatalogSO _milestoneCatalog;
        [SerializeField] private RunConfigSO _runConfig;
        [SerializeField] private SlowMoConfigSO _slowMoConfig;
        /// <summary>
        /// Registered as an instance in the run registrations, next to the slow-motion config.
        /// </summary>
        [SerializeField] private InputReader _inputReader;
        [SerializeField] private CardAudioConfigSO _cardAudioConfig;
        [SerializeField] private UIAudioConfigSO _uiSoundConfig;
        [SerializeField] private PlayerAudioConfigSO _playerAudioConfig;
        [SerializeField] private EnemyAudioConfigSO _enemyAudioConfig;
        [SerializeField] private AmbientAudioConfigSO _ambientAudioConfig;
        [SerializeField] private ProgressionAudioConfigSO _progressionAudioConfig;
        [SerializeField] private MusicConfigSO _musicConfig;
        [SerializeField] private DrawConfig _drawConfig;
        [SerializeField] private PokerDeck _pokerDeck;
        [SerializeField] private SpellDeck _spellDeck;
        [SerializeField] private PokerModifiers _pokerModifiers;
        [SerializeField] private PoolConfigSO _poolConfig;
        [SerializeField] private DamageNumberConfigSO _damageNumberConfig;

        [Header("Player")]
        [SerializeField] private PlayerStatsSO _playerStats;

        [Header("Animation")]
        [SerializeField] private StatusTintConfigSO _statusTintConfig;

        /// <summary>
        /// Internal getters give the extension classes in this assembly read access without
        /// exposing the serialized fields publicly.
        /// </summary>
        internal PoolConfigSO PoolConfig => _poolConfig;
        internal DrawConfig DrawConfig => _drawConfig;
        internal PokerDeck PokerDeck => _pokerDeck;
        internal SpellDeck SpellDeck => _spellDeck;
        internal PokerModifiers PokerModifiers => _pokerModifiers;
        internal LevelingConfigSO LevelingConfig => _levelingConfig;
        internal MilestoneCatalogSO MilestoneCatalog => _milestoneCatalog;
        internal RunConfigSO RunConfig => _runConfig;
        internal SlowMoConfigSO SlowMoConfig => _slowMoConfig;
        internal InputReader InputReader => _inputReader;
        internal CardAudioConfigSO CardAudioConfig => _cardAudioConfig;
        internal UIAudioConfigSO UISoundConfig => _uiSoundConfig;
        internal PlayerAudioConfigSO PlayerAudioConfig => _playerAudioConfig;
        internal EnemyAudioConfigSO EnemyAudioConfig => _enemyAudioConfig;
        internal AmbientAudioConfigSO AmbientAudioConfig => _ambientAudioConfig;
        internal ProgressionAudioConfigSO ProgressionAudioConfig => _progressionAudioConfig;
        internal MusicConfigSO MusicConfig => _musicConfig;
        internal DamageNumberConfigSO DamageNumberConfig => _damageNumberConfig;
        internal PlayerStatsSO PlayerStats => _playerStats;
        internal StatusTintConfigSO StatusTintConfig => _statusTintConfig;
        internal List<EnemyDefinitionSO> EnemyDefinitions => _enemyDefinitions;

        protected override void Configure(IContainerBuilder builder)
        {
            // Each game scope registers its own SignalBus singleton, so subscribers within this
            // scene share one bus.
            builder.Register<SignalBus>(Lifetime.Singleton);
            // The factory returns the existing SceneLoader.Instance rather than letting the
            // container construct a loader, matching the root scope's binding.
            builder.Register<ISceneLoader>(_ => SceneLoader.Instance, Lifetime.Singleton);
            // Auto-saves at the save system's default interval.
            builder.AddSaveSystem(SaveCompositionExtensions.DefaultAutoSaveSeconds);

            // All area registrations run inside this Configure call, so a missing damage-number
            // config thrown in RegisterBridges aborts building the whole scope.
            builder.RegisterPooling(this);
            builder.RegisterCards(this);
            builder.RegisterBridges(this);
            builder.RegisterRun(this);
            builder.RegisterUI(this);
            builder.RegisterAudio(this);
            builder.RegisterAnimation(this);
        }
    }
}
