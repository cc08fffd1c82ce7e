/*
 * Level numbers grouped by difficulty; ToString reports only the sizes of the Hard and SuperHard
 * sets.
 */
using System.Collections.Generic;

namespace Json
{
    public class JsonHardLevels
    {
	    public HashSet<int> Hard;
	    public HashSet<int> SuperHard;
	    public List<int> SuperEasy;

	    public override string ToString()
	    {
		    return string.Format("Hard: {0}, SuperHard: {1}", Hard.Count, SuperHard.Count);
	    }
    }
}
