/*
 * Config asset holding a single list of boss insult strings edited in the inspector.
 */
using HUF.Utils.Configs.API;
using System;
using UnityEngine;

namespace TankMerger
{
    [Serializable]
    [CreateAssetMenu(fileName = "VocabularyConfig.asset", menuName = "Dorrania/Config/VocabularyConfig")]
    public class VocabularyConfig : AbstractConfig
    {
        public string[] bossInsults;
    }
}
