/*
 * Loads a lyric text asset asynchronously and turns each time tag into seconds plus an offset. The
 * lines are sorted by time and handed to the callback as a DictionaryEx.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 歌词读取: Resources/Lrc/ 下的 "[mm:ss.xx]歌词" 文本, 按时间排序
/// </summary>
public class LRCHelper
{
    static readonly Regex timeTag = new Regex(@"\[(\d+):(\d+(?:\.\d+)?)\]");

    public void Load(string path, float offset, Action<DictionaryEx<float, string>> callback)
    {
        ResourceManager.LoadRes(UtilTools.StringBuilder("Lrc/", path), (args) =>
        {
            var lines = new SortedDictionary<float, string>();
            foreach (string line in ((TextAsset)args[0]).text.Split('\n'))
            {
                MatchCollection tags = timeTag.Matches(line);
                if (tags.Count == 0) continue;
                // The lyric is the text after the last tag, so a line with several tags maps each
                // time to the same text. Lines without tags are skipped.
                string text = line.Substring(tags[tags.Count - 1].Index + tags[tags.Count - 1].Length).Trim();
                foreach (Match m in tags)
                    lines[int.Parse(m.Groups[1].Value) * 60 + UtilTools.FloatParse(m.Groups[2].Value) + offset] = text;
            }
            var dic = new DictionaryEx<float, string>();
            foreach (var kv in lines) dic.Add(kv.Key, kv.Value);
            callback(dic);
        });
    }
}
