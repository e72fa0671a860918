// Stand-in for Yarn Spinner's YarnProject asset and compiler (no Yarn here): holds .yarn source
// text and parses the plain subset: "title: Name" headers, "---" opens the body, "Name: text #tag"
// lines ("#line:id" becomes the line ID, other tags the metadata), "===" closes the node. Blank
// lines, "//" comments and "<<commands>>" are skipped; options and expressions are not supported.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yarn.Unity
{
    public class YarnProject : ScriptableObject
    {
        [SerializeField] private string source;

        private string parsedSource;
        private Dictionary<string, List<LocalizedLine>> nodes;

        public string[] NodeNames => Nodes.Keys.ToArray();

        internal Dictionary<string, List<LocalizedLine>> Nodes
        {
            get
            {
                if (nodes == null || parsedSource != source)
                {
                    parsedSource = source;
                    nodes = Parse(source ?? "");
                }
                return nodes;
            }
        }

        /// <summary>
        /// Yarn Spinner compiles the .yarn source when the asset is imported and reports malformed
        /// nodes as compile errors. Here the parse runs on first use of Nodes and again whenever
        /// source changes, and a node without a title is logged and its lines are dropped.
        /// </summary>
        private static Dictionary<string, List<LocalizedLine>> Parse(string text)
        {
            var result = new Dictionary<string, List<LocalizedLine>>();
            string title = null;
            List<LocalizedLine> body = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//")) continue;
                if (body == null)
                {
                    if (line == "---")
                    {
                        body = new List<LocalizedLine>();
                        if (title != null) result[title] = body;
                        else Debug.LogError("[Yarn] A node has no title");
                    }
                    else if (line.StartsWith("title:")) title = line.Substring(6).Trim();
                    continue;
                }
                if (line == "===")
                {
                    title = null;
                    body = null;
                    continue;
                }
                if (line.StartsWith("<<")) continue;
                body.Add(ParseLine(line, $"line:{title}-{body.Count}"));
            }
            return result;
        }

        private static LocalizedLine ParseLine(string line, string defaultId)
        {
            int hash = line.StartsWith("#") ? 0 : line.IndexOf(" #", StringComparison.Ordinal);
            string text = (hash < 0 ? line : line.Substring(0, hash)).Trim();
            string[] tags = hash < 0
                ? Array.Empty<string>()
                : line.Substring(hash).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(t => t.StartsWith("#") && t.Length > 1).Select(t => t.Substring(1)).ToArray();
            string id = tags.FirstOrDefault(t => t.StartsWith("line:")) ?? defaultId;

            int colon = text.IndexOf(':');
            string name = colon > 0 ? text.Substring(0, colon).Trim() : null;
            string withoutName = colon > 0 ? text.Substring(colon + 1).TrimStart() : text;
            return new LocalizedLine
            {
                TextID = id,
                RawText = text,
                CharacterName = name,
                Text = new Markup.MarkupParseResult(text),
                TextWithoutCharacterName = new Markup.MarkupParseResult(withoutName),
                Metadata = tags.Where(t => !t.StartsWith("line:")).ToArray(),
            };
        }
    }
}
