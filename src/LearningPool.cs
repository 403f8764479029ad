/*
 * Keeps ids of type T in numbered levels, each with a capacity and a weight of 0 to 100, and draws
 * ids at random with heavier levels favoured. Learn moves an id up one level; when a level holds
 * more ids than its capacity, its oldest id is pushed down a level, which can cascade, and an id
 * pushed below level 0 is dropped. Two structures must stay in step: m_IDLevelList maps each id to
 * its level, and m_levelIDLists holds each level's ids oldest first. LearningPoolSettings reads
 * capacities and weights from XML and seeds a pool, and restricted draws work on a temporary pool
 * built by ExtractLearningPool.
 */
using UnityEngine;
using System.Collections.Generic;

public class LearningPool<T>
{
	/// <summary>
	/// Holds per-level capacities and weights only; unlike the pool, its setters ignore levels
	/// outside levelCount instead of adding them.
	/// </summary>
	public class LearningPoolSettings
	{
	    private int 					m_levelCount = 0;
		
		private const string			TAG_LEVEL_COUNT = "level_max";
		private const string 			TAG_LEVEL_SETTINGS = "level_settings";

		private const string		    TAG_LEVEL_ID = "id";
		private const string		    TAG_LEVEL_SIZE = "level_size";
		private const string		    TAG_LEVEL_WEIGHT = "level_weight";

	    /// <summary>
	    /// Kept at levelCount entries by the levelCount setter.
	    /// </summary>
	    public List<int> 				m_levelSizeList = new List<int>();
		public List<int> 				m_levelWeightList = new List<int>();
	
	    public LearningPoolSettings()
	    {
    
	    }

	    /// <summary>
	    /// Pads with zeros or keeps the first _size entries; GetRange returns a new list, which is
	    /// why the list is passed by ref.
	    /// </summary>
	    public void ReSizeList(ref List<int> _list, int _size)
	    {
	        _size = Mathf.Max(0, _size);
	        while (_list.Count < _size)
	        {
	            _list.Add(0);
	        }
	        if (_list.Count > _size)
	        {
	            _list = _list.GetRange(0, _size);
	        }
	    }

	    public bool HasLevel(int _levelID)
	    {
	        return _levelID >= 0 && _levelID < m_levelCount;
	    }

	    public int levelCount
	    {
	        get { return m_levelCount; }
	        set
	        {
                if (value < 0)
                    value = 0;

	            m_levelCount = value;

	            ReSizeList(ref m_levelSizeList, m_levelCount);
	            ReSizeList(ref m_levelWeightList, m_levelCount);
	        }
	    }

	    public int GetLevelSize(int _levelID)
	    {
	        if (HasLevel(_levelID))
	        {
	            return m_levelSizeList[_levelID];
	        }
	        return -1;
	    }

	    /// <summary>
	    /// Unknown levels give weight 0.
	    /// </summary>
	    public int GetLevelWeight(int _level, bool _relative = false)
	    {
	        int tmp = 0;
	        if (HasLevel(_level))
	        {
	            tmp = m_levelWeightList[_level];
	        }
	        return tmp;
	    }

	    /// <summary>
	    /// Ignores unknown levels and negative sizes.
	    /// </summary>
	    public void SetLevelSize(int _levelID, int _levelSize)
	    {
	        if (!HasLevel(_levelID)
	            || _levelSize < 0)
	        {
                return;
	        }
	        m_levelSizeList[_levelID] = _levelSize;
	    }

	    /// <summary>
	    /// The weight is clamped to 0..100 before the level check.
	    /// </summary>
	    public void SetLevelWeight(int _levelID, int _levelWeight)
	    {
	        _levelWeight = Mathf.Clamp(_levelWeight, 0, 100);
	        if (!HasLevel(_levelID))
	        {
	            return;
	        }
	        m_levelWeightList[_levelID] = _levelWeight;
	    }

	    /// <summary>
	    /// Gives level _iLevel's percent share using the same scaling as GetRndFavoriteLevel, but
	    /// over every level, including those with no ids or weight 0; relativ and total receive its
	    /// scaled weight and the sum. Example: weights 20, 100 and 50 scale to 0.2, then 1 with the
	    /// first zeroed, then 1*0.5/0.5 = 1, so the levels get 0, 50 and 50 percent. _iLevel must
	    /// be a valid level, as the list is indexed directly.
	    /// </summary>
	    public float GetLevelChance(int _iLevel, ref float relativ, ref float total)
	    {

	        int _favoriteLevel = -1;
	        int levelCount = this.levelCount;

	        List<float>	LevelPercentList = new List<float>();
	        float sum = 0;

	        for (int iLevel = 0; iLevel < levelCount; iLevel++)
	        {
	            float weight = (GetLevelWeight(iLevel, false) / 100f);
	            if (weight == 1.0f)
	            {
	                sum = 0;
	                for (int jLevel = 0; jLevel < LevelPercentList.Count; jLevel++)
	                    LevelPercentList[jLevel] = 0;
	            }
	            else if (sum != 0)
	                weight = sum * weight / (1 - weight);

	            LevelPercentList.Add(weight);
	            sum += weight;
	        }



	        float alltotal = 0.0f;
	        for (int i = 0; i < LevelPercentList.Count; i++)
	            alltotal += LevelPercentList[i];

	        total = alltotal;
	        relativ = LevelPercentList[_iLevel];

	        if (alltotal == 0)
	            return 0;

	        return 100f * LevelPercentList[_iLevel] / alltotal;
	    }

		/// <summary>
		/// level_max is read first so the per-level setters accept the ids that follow; int.Parse
		/// throws on a malformed number, and a null node leaves the settings unchanged.
		/// </summary>
		public void Deserialize(XMLNode xmlNode)
		{
			if (xmlNode != null)
			{
				levelCount = int.Parse(xmlNode.attributes[TAG_LEVEL_COUNT]);

				foreach(XMLNode childNode in xmlNode.children)
				{
					if (childNode.tag == TAG_LEVEL_SETTINGS)
					{
						int levelID = int.Parse(childNode.attributes[TAG_LEVEL_ID]);
						int levelSize = int.Parse(childNode.attributes[TAG_LEVEL_SIZE]);
						int levelWeight = int.Parse(childNode.attributes[TAG_LEVEL_WEIGHT]);

						SetLevelSize(levelID, levelSize);
						SetLevelWeight(levelID, levelWeight);
					}
				}
			}
		}
	}

    private List<int>                               m_levelSizeList;
    private List<int>                               m_levelWeightList;
    private int                                     m_levelCount;
    /// <summary>
    /// Id to level; must hold the same ids as m_levelIDLists.
    /// </summary>
    private Dictionary<T, int>                      m_IDLevelList;
    /// <summary>
    /// Ids per level in insertion order; index 0 is the one demoted when the level overflows.
    /// </summary>
    private List<List<T>>                           m_levelIDLists;

    public LearningPool()
    {
        m_IDLevelList = new Dictionary<T, int>();
        m_levelIDLists = new List<List<T>>();
        m_levelSizeList = new List<int>();
		m_levelWeightList = new List<int>();
    }

    /// <summary>
    /// Copies the first levelCount sizes and weights; the levelCount setter, starting from 0, then
    /// creates one empty id list per level.
    /// </summary>
    public LearningPool(LearningPoolSettings _settings)
    {
        m_IDLevelList = new Dictionary<T, int>();
        m_levelSizeList = _settings.m_levelSizeList.GetRange(0, _settings.levelCount);
        m_levelWeightList = _settings.m_levelWeightList.GetRange(0, _settings.levelCount);
        m_levelIDLists = new List<List<T>>();
        levelCount = _settings.levelCount;
    }

    public void ReSizelevelIDLists(ref List<List<T>> _list, int _size)
    {
        _size = Mathf.Max(0, _size);
        while (_list.Count < _size)
        {
            _list.Add(new List<T>());
        }
        if (_list.Count > _size)
        {
            _list = _list.GetRange(0, _size);
        }
    }

    public void ReSizeList(ref List<int> _list, int _size)
    {
        _size = Mathf.Max(0, _size);
		while (_list.Count < _size)
        {
            _list.Add(0);
        }
        if (_list.Count > _size)
        {
            _list = _list.GetRange(0, _size);
        }
    }

    public bool HasLevel(int _levelID)
    {
        return _levelID >= 0 && _levelID < m_levelCount;
    }

	public int levelCount
	{
		get { return m_levelCount; }
		set
		{
			if (value < 0)
				value = 0;

			// When shrinking, ids in the dropped levels leave the map first, so none points at a
			// level that no longer exists.
			if (m_levelCount != value)
			{
				for (int i = value; i < m_levelIDLists.Count; i++)
				{
					foreach (T id in m_levelIDLists[i])
						m_IDLevelList.Remove(id);
				}
	    		m_levelCount = value;

				ReSizeList(ref m_levelSizeList, m_levelCount);
				ReSizeList(ref m_levelWeightList, m_levelCount);
	        	ReSizelevelIDLists(ref m_levelIDLists, m_levelCount);
			}
		}
	}

    public int GetLevelSize(int _levelID)
    {
        if (HasLevel(_levelID))
        {
            return m_levelSizeList[_levelID];
        }
        return -1;
    }
	
	public int GetLevelWeight(int _level)
	{
		int tmp = 0;
	    if (HasLevel(_level))
	    {
	        tmp = m_levelWeightList[_level];
	    }
	    return tmp;
	}

    public void SetLevelSize(int _levelID, int _levelSize)
    {
        if (_levelID < 0)
        {
			return;
        }
		// Unlike the settings class, an unknown level grows levelCount to include it.
		if (!HasLevel(_levelID))
		{
			levelCount = _levelID + 1;
		}
		_levelSize = Mathf.Max(0, _levelSize);
        m_levelSizeList[_levelID] = _levelSize;
    }

    public void SetLevelWeight(int _levelID, int _levelWeight)
    {
        if (_levelID < 0)
        {
			return;
        }
		if (!HasLevel(_levelID))
		{
			levelCount = _levelID + 1;
		}
        _levelWeight = Mathf.Clamp(_levelWeight, 0, 100);
		m_levelWeightList[_levelID] = _levelWeight;
    }

    public void SetLearningLevel(int _levelID, int _levelListSize, int _levelWeight)
    {
        if (_levelID < 0)
        {
            return;
        }
		if (!HasLevel(_levelID))
		{
			levelCount = _levelID + 1;
		}
        SetLevelWeight(_levelID, _levelWeight);
        SetLevelSize(_levelID, _levelListSize);
    }

    /// <summary>
    /// An unknown id has level -1 and so enters level 0. An id already at the top stays there after
    /// the clamp, but SetIDLearningLevel moves it to the newest slot and pushes that level's oldest
    /// other id, if any, down one.
    /// </summary>
    public void Learn(T _id)
    {

        int level = GetIDLearningLevel(_id);
        level++;
        SetIDLearningLevel(_id, level);
    }

    public int GetIDLearningLevel(T _id)
    {
        if (m_IDLevelList != null && m_IDLevelList.ContainsKey(_id))
        {
            return m_IDLevelList[_id];
        }
        return -1;
    }

    public int GetIDLearningWeight(T _id)
    {
        int levelID = GetIDLearningLevel(_id);
        // Level 0 counts as no weight, the same as an unknown id.
        if (levelID > 0)
        {
            return GetLevelWeight(levelID);
        }
        return 0;
    }

    public int GetLevelIDCount(int _level)
    {
        if (this.HasLevel(_level) 
			&& m_levelIDLists[_level] != null)
        {
            return m_levelIDLists[_level].Count;
        }
        return 0;
    }

    /// <summary>
    /// Takes the id out of both the map and its level list; unknown ids are ignored.
    /// </summary>
    public void RemoveID(T _id)
    {
        if (m_IDLevelList.ContainsKey(_id))
        {
            int level = m_IDLevelList[_id];
            int idInLevelList = m_levelIDLists[level].IndexOf(_id);
            if (idInLevelList >= 0)
            {
                m_levelIDLists[level].RemoveAt(idInLevelList);
            }
            m_IDLevelList.Remove(_id);
        }
    }

    /// <summary>
    /// Example: level 0 has capacity 2 and holds a and b; adding c makes it a, b, c, so a is set to
    /// level -1 and removed. A level of capacity 0 passes each id added to it straight down one
    /// level.
    /// </summary>
    public void SetIDLearningLevel(T _id, int _newLevel)
    {
        if (_newLevel < 0)
        {
            this.RemoveID(_id);
            return;
        }
        if (m_levelCount <= 0)
        {
            return;
        }
        // A level above the top is clamped to the top level.
        _newLevel = Mathf.Clamp(_newLevel, 0, m_levelCount - 1);
        if (m_IDLevelList.ContainsKey(_id))
        {
            int level = m_IDLevelList[_id];
            this.RemoveID(_id);

            if (level == _newLevel)
            {
                if (m_levelIDLists[level].Count > 0)
                {
                    T animID = m_levelIDLists[level][0];
                    SetIDLearningLevel(animID, level - 1);
                }
            }
        }
        m_IDLevelList.Add(_id, _newLevel);
		if (m_levelIDLists.Count < _newLevel)
		{
			levelCount = levelCount;
		}

        m_levelIDLists[_newLevel].Add(_id);
        if (m_levelIDLists[_newLevel].Count > m_levelSizeList[_newLevel])
        {
            T animID = m_levelIDLists[_newLevel][0];
            SetIDLearningLevel(animID, _newLevel - 1);
        }
    }

    /// <summary>
    /// Picks uniformly within the level; on false, _choice keeps its previous value.
    /// </summary>
    private bool GetRndChoiceForLevel(ref T _choice, int _level)
    {
        bool hasChoice = false;
        if (_level >= 0
            && m_levelIDLists.Count > _level
            && m_levelIDLists[_level].Count > 0)
        {
            int randChoiceInLevel = UnityEngine.Random.Range(0, m_levelIDLists[_level].Count);
            _choice = m_levelIDLists[_level][randChoiceInLevel];
            hasChoice = true;
        }
        return hasChoice;        
    }

    /// <summary>
    /// Uniform over all known ids regardless of level; default(T) when there are none.
    /// </summary>
    public T GetRndID()
    {
        if (m_IDLevelList != null && m_IDLevelList.Keys != null)
        {
            List<T> listOfIDs = new List<T>(m_IDLevelList.Keys);

            if (listOfIDs != null
                && listOfIDs.Count > 0)
            {
                int rndLvl = Random.Range(0, listOfIDs.Count);
                return listOfIDs[rndLvl];
            }
        }
        return default(T);
    }

    /// <summary>
    /// When either list is non-empty, the draw runs on a pool restricted to those ids; if that pool
    /// yields nothing and a choice list was given, one id is taken uniformly from the choice list
    /// instead.
    /// </summary>
    public bool GetRndFavoriteChoice(ref T _choice, List<T> _listOfChoice, List<T> _listOfExclusion = null)
    {
        if ((_listOfChoice != null && _listOfChoice.Count > 0)
            || (_listOfExclusion != null && _listOfExclusion.Count > 0))
        {
            LearningPool<T> extractPool = ExtractLearningPool(_listOfChoice, _listOfExclusion);
            bool res = extractPool.GetRndFavoriteChoice(ref _choice);
            if (!res
                && _listOfChoice != null
                && _listOfChoice.Count > 0)
            {
                int randChoice = Random.Range(0, _listOfChoice.Count);
                _choice = _listOfChoice[randChoice];
                return true;
            }
            return res;
        }
        else
        {
            return GetRndFavoriteChoice(ref _choice);
        }
    }

    public bool GetRndFavoriteChoice(ref T _choice)
    {
        return GetRndChoiceForLevel(ref _choice, GetRndFavoriteLevel());
    }

    /// <summary>
    /// Copies of the weights and capacities go into a fresh pool; setting levelCount creates its id
    /// lists, which the loop replaces with empty lists sized to each capacity. Listed ids take
    /// their level here, and ids this pool does not know get -1 and so are not added; exclusions
    /// are removed last.
    /// </summary>
    private LearningPool<T> ExtractLearningPool(List<T> _listOfChoice, List<T> _listOfExclusion)
    {
        LearningPool<T> newLearningPool = new LearningPool<T>();
        newLearningPool.m_levelWeightList = m_levelWeightList.GetRange(0, m_levelWeightList.Count);
        newLearningPool.m_levelSizeList = m_levelSizeList.GetRange(0, m_levelSizeList.Count);
        newLearningPool.levelCount = m_levelCount;

        for (int i = 0; i < m_levelWeightList.Count; ++i)
        {
            newLearningPool.m_levelIDLists[i] = new List<T>(newLearningPool.m_levelSizeList[i]);
        }

        if (_listOfChoice != null
            && _listOfChoice.Count > 0)
        {
            foreach (T id in _listOfChoice)
            {
                newLearningPool.SetIDLearningLevel(id, GetIDLearningLevel(id));
            }
        }
        else
        {
            foreach (KeyValuePair<T, int> couple in m_IDLevelList)
            {
                newLearningPool.SetIDLearningLevel(couple.Key, couple.Value);
            }
        }

        if (_listOfExclusion != null
            && _listOfExclusion.Count > 0)
        {
            foreach (T id in _listOfExclusion)
            {
                newLearningPool.RemoveID(id);
            }
        }

        return newLearningPool;
    }

    /// <summary>
    /// Returns a level chosen at random by weight among levels that hold ids and have weight above
    /// 0, or -1 if none. Each weight w is scaled to sum*w/(1-w) so that level takes w of the total
    /// so far. Example: weights 50 then 25 give 0.5 then 0.5*0.25/0.75 ≈ 0.167, so the levels get
    /// 75 and 25 percent.
    /// </summary>
    public int GetRndFavoriteLevel()
    {
        int _favoriteLevel = -1;
        int levelCount = this.levelCount;

        List<float>	LevelPercentList = new List<float>();
        List<int>	ListRelLevel = new List<int>();

        float sum = 0;
        for (int iLevel = 0; iLevel < levelCount; iLevel++)
        {
            float weight = (GetLevelWeight(iLevel) / 100f);
            // Levels with no ids or weight 0 are skipped, so they neither get a share nor scale
            // later weights.
            if (GetLevelIDCount(iLevel) > 0 && weight > 0f)
            {

                // A weight of 100 drops every earlier candidate, so earlier levels can no longer
                // be chosen.
                if (weight == 1.0f)
                {
                    ListRelLevel.Clear();
                    sum = 0;
                    LevelPercentList.Clear();
                }
                else if (sum != 0)
                    weight = sum * weight / (1 - weight);
				

                sum += weight;
                // Cumulative bounds stay as floats so small fractional weights keep their share.
                LevelPercentList.Add(sum);
                ListRelLevel.Add(iLevel);
            }
        }

        if (ListRelLevel.Count > 0)
        {
			// Draws up to the last cumulative bound; FindIndex returns the first bound at or above
			// the draw, so with bounds 0.5 and 0.667 a draw of 0.6 picks the second candidate.
			float randDecider = UnityEngine.Random.Range(0f, LevelPercentList[ListRelLevel.Count - 1]);

			// find the first index where weightChoice is higher than random result
			int idxResult = LevelPercentList.FindIndex(delegate(float weightChoice)
			                   {
								return (randDecider <= weightChoice);
			});
			_favoriteLevel = ListRelLevel[idxResult];
        }
        return _favoriteLevel;
    }

    public int GetIDCount()
    {
        int count = 0;
        for (int i = 0; i < m_levelCount; i++)
        {
            count += GetLevelIDCount(i);
        }
        return count;
    }
}
