/*
 * Tags a class with a category path string, such as "Micro/Camera".
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class CategorizeClassAttribute : Attribute
{
    public string Category;

    public CategorizeClassAttribute(string category)
    {
        Category = category;
    }
}
