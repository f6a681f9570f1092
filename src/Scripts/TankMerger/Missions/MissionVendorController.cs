using UnityEngine;

namespace TankMerger
{
	public class MissionVendorController : MonoBehaviour
	{
		private Animator animator;

		private int animHashPartyTime = Animator.StringToHash("PartyTime");
		private int animHashBigDealAvailable = Animator.StringToHash("BigDealAvailable");
		private int animHashSmallDealAvailable = Animator.StringToHash("SmallDealAvailable");
		private int animHashNewMissionAvailable = Animator.StringToHash("NewMissionAvailable");

		void Start()
		{
			// Searches inactive children too, so the animator is found even if its object starts
			// disabled.
			animator = GetComponentInChildren<Animator>(true);
		}

		void Update()
		{
			// Just set "animator triggers" based on "missions manager values"
			
			bool partyActive = MissionsManager.GetInstance().IsPartyActive();

			// Every flag is cleared each frame, so at most one of the checks below leaves a flag
			// set and no earlier state lingers in the animator.
			animator.SetBool(animHashPartyTime, partyActive);
			animator.SetBool(animHashNewMissionAvailable, false);
			animator.SetBool(animHashSmallDealAvailable, false);
			animator.SetBool(animHashBigDealAvailable, false);

			if (partyActive) // <!> cannot be below bcs of powerup states
			{
				return;
			}
			
			// Show reminders of missions on the button
			// Mission vendor (character standing by the mission button) changes his face based on mission status
			bool newMissionAvailable = MissionsManager.GetInstance().AreNewMissionsAvailable();
			bool atLeastOneMissionComplete = MissionsManager.GetInstance().WasAMissionCompletedLately();
			
			// Order sets priority: all missions done beats a brand-new set, which beats a single
			// recent completion.
			if (MissionsManager.GetInstance().AreAllMissionsCompleted())
			{
				animator.SetBool(animHashBigDealAvailable, true);
				return;
			}
			
			if (newMissionAvailable)
			{
				animator.SetBool(animHashNewMissionAvailable, true);
				return;
			}
			
			if (atLeastOneMissionComplete)
			{
				animator.SetBool(animHashSmallDealAvailable, true);
				return;
			}
		}
	}
}
