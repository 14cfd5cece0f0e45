using System;
using UnityEngine;

/// <summary>
/// The record classes of the shop tables that ConstData holds (improvement, projectile, booster
/// and gold). They are tuning data, not save data, though they are reached as Profile's nested
/// types.
/// </summary>
public partial class Profile
{
    /// <summary>A gold pack sold through IAP, one per IAP.PurchaseID.</summary>
    [Serializable]
    public class GoldData
    {
        public string name;
        // Localisation key of the description; empty means name + "_DESC".
        public string desc = "";
        public int goldAmount;
        // A pack that multiplies the coins won; 0 means it does not.
        public int multiplier;
        public GameObject shopIconPrefab;

        public GoldData(string n, int amount, int mult)
        {
            name = n;
            goldAmount = amount;
            multiplier = mult;
        }

        public virtual int GetGoldAmount()
        {
            return goldAmount;
        }
    }

    /// <summary>An improvement or projectile: its levels, from the start level 0 upwards.</summary>
    [Serializable]
    public class ImprovementData
    {
        [Serializable]
        public class Level
        {
            public int price;
            // What the level gives (Profile.GetData): hit points, a count, a delay or a factor.
            public float value;
            public string descriptionOverride = "";
            public GameObject iconOverride;

            public Level(int p, float v)
            {
                price = p;
                value = v;
            }

            public virtual int GetPrice()
            {
                return price;
            }
        }

        public string name;
        public ConstData.GameVersionBool enabled = new ConstData.GameVersionBool(true);
        public Level[] data;
        public GameObject shopIconPrefab;

        public ImprovementData(string n, Level[] levels)
        {
            name = n;
            data = levels;
        }

        /// <summary>The level's own shop icon, if it has one; null otherwise.</summary>
        public virtual GameObject GetIconOverride(int level)
        {
            return level >= 0 && level < data.Length ? data[level].iconOverride : null;
        }
    }

    /// <summary>A booster bought in the shop and used in a level.</summary>
    [Serializable]
    public class BoosterData
    {
        public string name;
        public ConstData.GameVersionBool enabled = new ConstData.GameVersionBool(true);
        public ConstData.GameVersionInt price;
        // Seconds the booster lasts once used (InGameBoosterButtonMgr).
        public float duration;
        public GameObject shopIconPrefab;

        public BoosterData(string n, int p, float d)
        {
            name = n;
            price = new ConstData.GameVersionInt(p);
            duration = d;
        }

        public virtual int GetPrice()
        {
            return price.GetValue();
        }
    }
}
