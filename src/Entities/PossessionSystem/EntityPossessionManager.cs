using System.Collections.Generic;
using LB_Utility.Singletons;

namespace ELLEDEX.Entities.PossessionSystem
{
	public static class InputUtils
	{
		/// <summary>
		/// Rule sets that limit what the players' controller maps allow.
		/// </summary>
		public enum ControllerMapRuleSet
		{
			Dialogue,
		}
	}

	/// <summary>
	/// Keeps the players' controller map rule sets as a stack, and counts the interactive UIs that are open.
	/// </summary>
	public class EntityPossessionManager : MonoBehaviourSingleton<EntityPossessionManager>
	{
		private readonly List<InputUtils.ControllerMapRuleSet> m_liControllerMapRuleSets = new List<InputUtils.ControllerMapRuleSet>();
		private int m_iOpenInteractiveUIs;

		public int iOpenInteractiveUIs => m_iOpenInteractiveUIs;

		public void OnInteractiveUIOpened()
		{
			m_iOpenInteractiveUIs++;
		}

		public void OnInteractiveUIClosed()
		{
			m_iOpenInteractiveUIs--;
		}

		public void PushControllerMapRuleSetAllPlayers(InputUtils.ControllerMapRuleSet _eRuleSet)
		{
			m_liControllerMapRuleSets.Add(_eRuleSet);
		}

		/// <summary>
		/// Removes the rule set pushed last of that kind.
		/// </summary>
		public void PopControllerMapRuleSetAllPlayers(InputUtils.ControllerMapRuleSet _eRuleSet)
		{
			int iIndex = m_liControllerMapRuleSets.LastIndexOf(_eRuleSet);
			if(iIndex >= 0)
			{
				m_liControllerMapRuleSets.RemoveAt(iIndex);
			}
		}

		/// <summary>
		/// True while the rule set is the top of the stack.
		/// </summary>
		public bool bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet _eRuleSet)
		{
			return m_liControllerMapRuleSets.Count > 0 && m_liControllerMapRuleSets[^1] == _eRuleSet;
		}
	}
}
