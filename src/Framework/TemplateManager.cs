/*
 * Loads JSON template tables from Resources on first request and caches one instance per table
 * type. GetTemplateData creates and loads a table once; each table keeps both the parsed array and
 * an index by ID.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>模板数据基类: 每条数据都有 ID</summary>
public class TemplateBase
{
    public int ID;
}

public abstract class TemplateDataBase
{
    public abstract void Load();
}

/// <summary>一张模板表: Resources/Data/&lt;T 的类名&gt;.json, 内容是 JSON 数组</summary>
public class TemplateData<T> : TemplateDataBase where T : TemplateBase
{
    public T[] data;
    private Dictionary<int, T> templates = new Dictionary<int, T>();

    public override void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>("Data/" + typeof(T).Name);
        // A missing asset yields an empty table rather than an error.
        data = asset == null ? new T[0] : JsonMapper.ToObject<T[]>(asset.text);
        templates.Clear();
        // With duplicate IDs both rows stay in data, but GetTemplate returns the later one.
        foreach (T t in data)
            templates[t.ID] = t;
    }

    public T GetTemplate(int id)
    {
        T t;
        templates.TryGetValue(id, out t);
        // An unknown ID returns null.
        return t;
    }
}

public static class TemplateManager
{
    private static Dictionary<Type, TemplateDataBase> datas = new Dictionary<Type, TemplateDataBase>();

    static TemplateManager()
    {
        // Lets LitJson fill float, double and long fields from JSON numbers and Color fields from
        // hex strings.
        JsonMapper.RegisterImporter<double, float>(v => (float)v);
        JsonMapper.RegisterImporter<int, float>(v => v);
        JsonMapper.RegisterImporter<int, double>(v => v);
        JsonMapper.RegisterImporter<int, long>(v => v);
        JsonMapper.RegisterImporter<string, Color>(ParseColor);
    }

    /// <summary>"#RRGGBB" 或 "#RRGGBBAA"</summary>
    static Color ParseColor(string s)
    {
        s = s.TrimStart('#');
        // A missing pair reads as 1, so "#FF8000" gives (1, 0.502, 0, 1) with full alpha.
        Func<int, float> c = i => i + 2 <= s.Length ? Convert.ToInt32(s.Substring(i, 2), 16) / 255f : 1f;
        return new Color(c(0), c(2), c(4), c(6));
    }

    public static TData GetTemplateData<TData>() where TData : TemplateDataBase, new()
    {
        TemplateDataBase d;
        if (!datas.TryGetValue(typeof(TData), out d))
        {
            d = new TData();
            d.Load();
            datas[typeof(TData)] = d;
        }
        return (TData)d;
    }
}
