/*
 * Attribute that stores, in Varname, the variable name passed to its constructor.
 */
using UnityEngine;

public class ArrayElementTitleAttribute : PropertyAttribute
{
    public string Varname;

    public ArrayElementTitleAttribute(string ElementTitleVar)
    {
        Varname = ElementTitleVar;
    }
}
