/*
 * Reads and writes single INI values through the ini-parser library; reads fall back to a default,
 * and a write loads the whole file, sets one key and writes every section back.
 */
using System.IO;
using IniParser;
using IniParser.Model;

namespace zz.Helpers
{
    /// <summary>
    /// INI文件帮助类
    /// </summary>
    public static class INIHelper
    {
        /// <summary>
        /// 读取section下key的值,文件、节或键不存在时返回defaultValue
        /// </summary>
        public static string ReadString(string key, string section, string defaultValue, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return defaultValue;
            }
            // A missing section gives null before the key lookup, so the ?. and ?? turn a missing
            // section or key into defaultValue.
            return new FileIniDataParser().ReadFile(filePath)[section]?[key] ?? defaultValue;
        }

        /// <summary>
        /// 写入section下key的值,保留文件中的其他内容
        /// </summary>
        public static void WriteString(string key, string section, string value, string filePath)
        {
            var parser = new FileIniDataParser();
            var data = File.Exists(filePath) ? parser.ReadFile(filePath) : new IniData();
            // The section must exist before the indexer assigns into it; an existing section is
            // kept with its keys.
            data.Sections.AddSection(section);
            data[section][key] = value;
            // When no file existed, the new file holds only this section and key.
            parser.WriteFile(filePath, data);
        }
    }
}
