using UnityEngine;
using TankMerger;

namespace TankMerger {
    public static class ApplicationUtil {

        public static RuntimePlatform Platform {
            get {
                return RuntimePlatform.Android;
            }
        }

		public static bool IsProduction {
			get {
				#if IS_PRODUCTION
				return true;
				#else
				return false;
				#endif
			}
		}
	}
}
