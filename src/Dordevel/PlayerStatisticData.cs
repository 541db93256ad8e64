/*
 * Serializable record of the player's progress and flags: session and level-advance counters,
 * rating, tutorial and purchase flags, hint state, per-level and per-park save entries, named
 * trigger values and created levels, all kept in one object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    [Serializable]
    public class PlayerStatisticData
    {
        /// <summary>
        /// IsFirstPlay has no initializer, so a new record starts with it false.
        /// </summary>
        public bool IsFirstPlay;
        public bool ItRatedUs = false;
        public bool IsTutorialCame = false;
        public bool IsPayingUser = false;
        public int Sessions = 0;
        public int GoToNextLevelAfterWin = 0;
        public bool SpecialOfferIsBued = false;
        /// <summary>
        /// A fresh record starts with one hint, not zero.
        /// </summary>
        public int HintsCount = 1;
        public DateTime LastFreeHint;
        public int ChestOpenedAtLevel = 1;

        public long LastTimeCoinsGot = 0;

        /// <summary>
        /// These lists have no initializer and stay null until something assigns them.
        /// </summary>
        public List<LevelInfo.LevelSaveInfo> Levels;
        public List<ParkInfo.ParkSaveInfo> Parks;

        public List<SaveTrigger> Triggers;

        public List<LevelInfo.LevelInfoCreated> CreatedLevels;

        /// <summary>
        /// Each trigger pairs a string Id with an integer Value.
        /// </summary>
        [Serializable]
        public class SaveTrigger
        {
            public string Id;
            public int Value;
        }
    }
}
