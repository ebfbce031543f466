/*
 * Loads four tables as lists in the constructor. Lookups index the lists directly and return null
 * for an out-of-range id.
 */
using System.Collections.Generic;

public class StageData
{
	public string sceneID = string.Empty;
}

public class SectionData
{
	public string SectionName = string.Empty;
	public string SectionIcon = string.Empty;
}

// Stage tables in play order; a stage id is its position in its table.
public class StageManager
{
	private List<StageData> m_Stages;
	private List<StageData> m_BigStages;
	private List<StageData> m_ActStages;
	private List<SectionData> m_Sections;

	public StageManager()
	{
		m_Stages = GameDataFile.Rows<StageData>("stages");
		m_BigStages = GameDataFile.Rows<StageData>("bigstages");
		m_ActStages = GameDataFile.Rows<StageData>("actstages");
		m_Sections = GameDataFile.Rows<SectionData>("sections");
	}

	// bEnd tells whether the stage is the last one.
	public StageData GetStageData(int id, out bool bEnd)
	{
		return Find(m_Stages, id, out bEnd);
	}

	public StageData GetBigStageData(int id, out bool bEnd)
	{
		return Find(m_BigStages, id, out bEnd);
	}

	public StageData GetActStageData(int id)
	{
		bool bEnd;
		// The end flag is discarded here.
		return Find(m_ActStages, id, out bEnd);
	}

	public SectionData GetSectionData(int id)
	{
		return (id >= 0 && id < m_Sections.Count) ? m_Sections[id] : null;
	}

	private StageData Find(List<StageData> list, int id, out bool bEnd)
	{
		// bEnd is set before the range check: in a 10-stage table id 9 gives true, and in an empty
		// table id -1 gives true along with a null stage.
		bEnd = id == list.Count - 1;
		return (id >= 0 && id < list.Count) ? list[id] : null;
	}
}
