/*
 * HP values for one enemy, both starting at 1000. EnemiesManager subtracts damage from currentHp
 * and uses maxHp for the reward.
 */
namespace TankMerger.Enemies
{
    public class EnemyData
    {
        public HInt currentHp = (HInt)1000;
        public HInt maxHp = (HInt)1000;
    }
}
