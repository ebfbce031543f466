using UnityEngine;
using System.Collections.Generic;

// Finds a skill's effect data: the SkillDataBase component of the prefab Resources/SkillData/Skill<id>,
// loaded once and kept.
public class SkillDataManager : MonoBehaviour
{
	public string m_PathPrefix = "SkillData/Skill";

	private Dictionary<int, SkillDataBase> m_SkillDatas = new Dictionary<int, SkillDataBase>();

	public SkillDataBase GetSkillData(int skillId)
	{
		SkillDataBase data = null;
		if (m_SkillDatas.TryGetValue(skillId, out data))
		{
			return data;
		}
		GameObject prefab = Resources.Load(m_PathPrefix + skillId) as GameObject;
		if (prefab != null)
		{
			data = prefab.GetComponent<SkillDataBase>();
		}
		m_SkillDatas[skillId] = data;
		return data;
	}
}
