/*
 * Static helpers for the game: scene searches that reach inactive objects, angle wrapping, list
 * and vector utilities, epoch timestamps, and number and time formatting. They also cover
 * tolerance comparisons, reading the Android API level from the OS string, and a serializable
 * min/max range. The methods share no state; the only fields are constants for the API-level
 * parse.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using HUF.Utils.Configs.API;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TankMerger
{
    public class Utils : MonoBehaviour
    {
        // Use this function to search for inactive gameobjects in hiearchy
        public static List<T> FindObjectsOfTypeAll<T>(List<T> results = null)
        {
            // Appends to the given list without clearing it. Every loaded scene's roots are
            // walked, and the true argument makes GetComponentsInChildren include inactive
            // objects.
            if (results == null)
            {
                results = new List<T>();
            }
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; ++i)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded)
                {
                    GameObject[] rootGameObjects = scene.GetRootGameObjects();
                    for (int j = 0; j < rootGameObjects.Length; ++j)
                    {
                        results.AddRange(rootGameObjects[j].GetComponentsInChildren<T>(true));
                    }
                }
            }
            return results;
        }

        // Use this function to search for inactive gameobjects in hiearchy
        public static T FindObjectOfTypeAll<T>()
        {
            // Returns the first match in scene and hierarchy order, or default (null for classes)
            // when there is none.
            List<T> results = new List<T>();
            results = FindObjectsOfTypeAll(results);
            return results.Count > 0 ? results[0] : default(T);
        }

        public static GameObject FindInChildrenIncludingInactive(GameObject go, string name)
        {
            // Depth-first and pre-order: each child is compared, then its whole subtree is
            // searched before the next child. The object passed in is never compared, and activity
            // is not checked.
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                if (go.transform.GetChild(i).gameObject.name == name)
                {
                    return go.transform.GetChild(i).gameObject;
                }

                GameObject obj = FindInChildrenIncludingInactive(go.transform.GetChild(i).gameObject, name);
                if (obj != null)
                {
                    return obj;
                }
            }
            return null;
        }

        public static GameObject FindIncludingInactive(string name)
        {
            // Only the active scene is searched. Each root is passed as the parent, so only its
            // descendants' names are compared, not the root's own name.
            Scene activeScene = SceneManager.GetActiveScene();
            List<GameObject> rootGameObjects = new List<GameObject>();

            activeScene.GetRootGameObjects(rootGameObjects);

            foreach (GameObject go in rootGameObjects)
            {
                GameObject obj = FindInChildrenIncludingInactive(go, name);
                if (obj)
                {
                    return obj;
                }
            }
            return null;
        }

        public static Vector2 GetScreenSizeDelta(bool landscape = false)
        {
            float targetX = 1920f;
            float targetY = 1080f;

            // Divides by a 1080 × 1920 reference, and landscape swaps the screen's width and
            // height in the same formula. In portrait, a 1080 × 2340 screen gives (1, 1.21875).
            if (landscape)
            {
                return new Vector2((float)Screen.height / targetX, (float)Screen.width / targetY);
            }
            else
            {
                return new Vector2((float)Screen.width / targetY, (float)Screen.height / targetX);
            }
        }

        public static float WrapAngle(float angle)
        {
            // The % operator keeps the sign, so 370 gives 10 and 270 gives −90, but a negative
            // input only loses whole turns: −270 stays −270.
            angle %= 360;
            if (angle > 180)
                return angle - 360;

            return angle;
        }

        public static float UnwrapAngle(float angle)
        {
            // Non-negative values come back unchanged, even above 360. Negative ones map into (0,
            // 360]: −90 gives 270 and −360 gives 360.
            if (angle >= 0)
                return angle;

            angle = -angle % 360;

            return 360 - angle;
        }

        /// <summary>
        /// Builds a new list and leaves the input as it is. For an unconstrained T the check is a
        /// plain reference test, so a destroyed Unity object that is still referenced stays in the
        /// result.
        /// </summary>
        public static List<T> RemoveAllNulls<T>(List<T> list)
        {
            List<T> retVal = new List<T>();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    retVal.Add(list[i]);
                }
            }
            return retVal;
        }

        public static T GetRandomElement<T>(List<T> list)
        {
            // The integer Range excludes its top, giving indexes 0 to Count − 1; an empty list
            // throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static float GetAverage(List<float> list)
        {
            float result = 0;
            int count = list.Count;
            for (int i = 0; i < count; ++i)
            {
                result += list[i];
            }
            // An empty list divides 0 by 0 and returns NaN.
            return result / count;
        }

        public static Vector3 GetAverage(List<Vector3> list)
        {
            Vector3 result = Vector3.zero;
            int count = list.Count;
            for (int i = 0; i < count; ++i)
            {
                result += list[i];
            }
            return result / count;
        }

        public static int GetEpochTime()
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan diff = DateTime.UtcNow - time;
            // Whole seconds since the Unix epoch in UTC, truncated by the cast.
            return (int)diff.TotalSeconds;
        }

        public static long GetEpochTimeMiliseconds()
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan diff = DateTime.UtcNow - time;
            return (long)diff.TotalMilliseconds;
        }

        public static string FormatNumber(int num)
        {
            return new HInt((ulong)num).Repr();
        }

        public static string FormatNumber(ulong num)
        {
            return new HInt(num).Repr();
        }

        public static string FormatTime(int time, bool showHours = true)
        {
            // Splits the seconds into parts, each zero-padded to two digits, so 3725 gives
            // "01:02:05". With showHours false the hours are still subtracted and then dropped, so
            // 3725 gives "02:05".
            int hours = time / 3600;
            time -= hours * 3600;
            int minutes = time / 60;
            time -= minutes * 60;
            int seconds = time;

            string result = "";

            if (showHours)
            {
                if (hours > 0)
                {
                    if (hours < 10)
                        result += "0";
                    result += hours + ":";
                }
                else
                {
                    result += "00:";
                }
            }

            if (minutes > 0)
            {
                if (minutes < 10)
                    result += "0";
                result += minutes + ":";
            }
            else
            {
                result += "00:";
            }

            if (seconds < 10)
                result += "0";
            result += seconds;

            return result;
        }

        public static bool CompareFloats(float first, float second, float epsilon = 0.001f)
        {
            // Strictly less than epsilon, so values exactly epsilon apart count as different.
            return Math.Abs(first - second) < epsilon;
        }

        public static bool CompareVectors(Vector2 first, Vector2 second, float epsilon = 0.001f)
        {
            return CompareFloats(first.x, second.x, epsilon) && CompareFloats(first.y, second.y, epsilon);
        }

        public static bool CompareVectors(Vector3 first, Vector3 second, float epsilon = 0.001f)
        {
            return CompareFloats(first.x, second.x, epsilon) && CompareFloats(first.y, second.y, epsilon) && CompareFloats(first.z, second.z, epsilon);
        }

        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        public static float GetAngleBetweenLines(Vector2 line1, Vector2 line2)
        {
            // http://stackoverflow.com/questions/21483999/using-atan2-to-find-angle-between-two-vectors
            // angle = atan2(v2.y, v2.x) - atan2(v1.y, v1.x) // in radians
            // angleInDegrees = 180 / pi * angle
            // or with remainder operator: angleInDegrees = 180 / pi * (angle % (2*pi))

            // Get their angles in Radians
            float angleLine1 = Mathf.Atan2(line1.y, line1.x);
            // Atan2 results lie in [−π, π], so the difference stays within ±360 degrees and the
            // two checks below bring it into [−180, 180]. The result is positive when line1 is
            // counterclockwise from line2: (0,1) against (1,0) gives 90.
            float angleLine2 = Mathf.Atan2(line2.y, line2.x);

            // Subtract angleLine2 from angleLine1
            // to find the angle between the
            // two lines when they intersect
            float result = Mathf.Rad2Deg * ((angleLine1 - angleLine2) % 360);
            // Keep it within -180 - 180
            if (result < -180) { result += 360.0f; }
            if (result > 180) { result -= 360.0f; }

            return result;
        }

        /// <summary>
        /// Marks the API level inside SystemInfo.operatingSystem.
        /// </summary>
        private static readonly string sdkLevelPrefix = "API-";
        private static readonly int sdkLevelLength = 2;

        // unfortunately Unity does not have a getter for Android API level
        public static int GetAndroidSdkLevel()
        {
            string s = SystemInfo.operatingSystem;
            int index = s.IndexOf(sdkLevelPrefix);
            // Reads exactly the two characters after the prefix; Convert.ToInt32 throws if they
            // are not digits.
            return Convert.ToInt32(s.Substring(index + sdkLevelPrefix.Length, sdkLevelLength));
        }

        [Serializable]
        public class MinMax
        {
            public float min;
            public float max;

            public MinMax(float min, float max)
            {
                this.min = min;
                this.max = max;
            }

            public float Clamp(float value)
            {
                return Mathf.Clamp(value, min, max);
            }

            public float GetRandom()
            {
                // Unity's float Range can return either bound.
                return UnityEngine.Random.Range(min, max);
            }

            public int GetRandomInt(bool inclusiveMax = false)
            {
                // Both bounds are truncated to int and the integer Range excludes its top, so
                // inclusiveMax adds one. Min 1.7 and max 4.2 give 1 to 3, or 1 to 4 when
                // inclusive.
                return UnityEngine.Random.Range((int)min, inclusiveMax ? (int)max + 1 : (int)max);
            }
        }
    }
}
