/*
 * Base for data objects filled from AMF values. FillData sends an Amf3Array or Amf3Object to the
 * matching fillData overload, which subclasses override; any other type throws.
 */
using Amf;
using System;
using System.Reflection;

[System.Serializable]
public class BaseData
{
    public virtual void FillData(object data)
    {
        if (data is Amf3Array)
        {
            fillData((Amf3Array)data);
        }
        else if (data is Amf3Object)
        {
            fillData((Amf3Object)data);
        }
        else
        {
            throw new Exception("Wrong data type");
        }
    }

    protected virtual void fillData(Amf3Array data)
    {
    }

    protected virtual void fillData(Amf3Object data)
    {
    }

	public void setProperty(string name, object property)
	{
		MemberInfo[] members = GetType().GetMember(name);
	}

	/// <summary>
	/// MemberwiseClone is shallow, so lists and object fields are shared with the clone.
	/// </summary>
	public BaseData Clone()
	{
		return (BaseData) MemberwiseClone();
	}

	protected T valid<T>(T value)
	{
		if (value == null)
		{
			return default(T);
		}

		return value;
	}
}
