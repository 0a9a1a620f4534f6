/*
 * Achievements contract: load them, show them, report an eAchievement's progress, and get the
 * list.
 */
using System.Collections.Generic;

namespace ZenraTra.Plugins.Social
{
	public interface IAchievementProvider
	{
		void LoadAchievements();
		
		void ShowAchievements();
		
		void ReportAchievement(eAchievement achievement, float progress);
		
		IList<Achievement> GetAchievements();
	}
}
