/*
 * A set of resource type ids used for membership tests. Init resets it to hold only the base type,
 * or nothing when that type is null. Add and Remove merge or subtract lists of types by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ResourceSet
{
    public HashSet<int> List=new HashSet<int>();

    public void Init(ResourceType baseType)
    {
        List.Clear();
        if(baseType != null)
        {
            List.Add(baseType.ID);
        }
    }

    public bool Has(ResourceType testType)
    {
        return List.Contains(testType.ID);
    }

    public void Add(List<ResourceType> list)
    {
        List.UnionWith(list.ConvertAll<int>(x=>x.ID));
    }

    public void Remove(List<ResourceType> list)
    {
        // Each stored id scans the whole list, so the cost is the set size times the list length.
        List.RemoveWhere(id=>list.Any(x=>x.ID==id));
    }
}
