/*
 * Inspector-edited config asset that holds an experiment name and a group name and exposes them
 * joined into one label.
 */
using HUF.Utils.Configs.API;
using HUF.Utils.Extensions;
using UnityEngine;

namespace TankMerger
{
    [CreateAssetMenu(fileName = "ExperimentGroupConfig", menuName = "Dorrania/Analytics/ExperimentGroupConfig")]
    public class ExperimentGroupConfig: AbstractConfig
    {
        [SerializeField]
        private string experimentName = "NoExperiment";
        [SerializeField]
        private string groupName = "Default";

        public string ExperimentGroupName
        {
            get
            {
                // If either part is null or empty the label is empty; with the defaults the result
                // is "NoExperiment.Default".
                if (experimentName.IsNullOrEmpty() || 
                    groupName.IsNullOrEmpty())  return string.Empty;
                return string.Format("{0}.{1}", experimentName, groupName);
            }
        }
    }
}
