/*
 * Base for serialized entities, each instance getting a new GUID string.
 */
using System;

[Serializable]
public abstract class EntityChild
{
    public string Guid = System.Guid.NewGuid().ToString();

    public virtual string TypeName
    {
        get { return GetType().Name; }
    }
}
