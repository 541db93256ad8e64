/*
 * Serializable container holding the player's diamond count and money balance.
 */
using System;
using UnityEngine;

namespace Dordevel
{
    [Serializable]
    public class PlayerResourcesData
    {
        public int Diamonds;
        public long Money;
    }
}
