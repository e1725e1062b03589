using System.Collections;

namespace WebCore
{
//
//	Station class stores Remote Process List information (stations) as an
//	array list of shared station structures.
//
public class Station
{
private ArrayList listStations;
	

public Station()
{
listStations = null;
}


~Station()
{
	// Only the reference is dropped: SetList keeps the caller's list rather than a copy, so
	// clearing it would empty it for any other holder.
	if(listStations != null)
	{
	listStations = null;
	}
}


public void SetList(ArrayList stations)
{
	listStations = stations;
}


public int GetCount()
{
	if(listStations == null) return 0;

return	listStations.Count;
}


/// <summary>
/// A null list or an out-of-range index leaves the caller's station unchanged.
/// </summary>
public void GetStation(int index, ref SStation station)
{
	if(listStations == null) return;

	if(index < listStations.Count && index >= 0)
	station = (SStation)listStations[index];
}


/// <summary>
/// A null list or an out-of-range index is ignored; the list is never grown.
/// </summary>
public void SetStation(int index, SStation station)
{
	if(listStations == null) return;

	if(index < listStations.Count && index >= 0)
	listStations[index] = station;

}

};

}
