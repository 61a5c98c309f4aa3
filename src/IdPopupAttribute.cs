/*
 * Attribute that stores an id name and a type for a property drawer to read.
 */
using System;
using UnityEngine;

public class IdPopupAttribute : PropertyAttribute
{
    public string IdName;
    public Type IdType;

    public IdPopupAttribute(string idName, Type idType)
    {
        IdType = idType;
        IdName = idName;
    }
}
