/*
 * Loads the translated strings and the form title for one form from .wxlf XML files, either on
 * disk or in embedded resources depending on the form path. LoadFrom searches for files of the
 * requested culture and walks up to parent cultures until some file is found. LoadLocalizedTexts
 * parses each file into the id-to-text dictionary and the title that GetText and GetFormTitle
 * return. All loading happens in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Xml.Schema;
using System.IO;
using Common;

namespace WorkflowForms
{
    internal class LocalizedTextManager
    {
        private const string DOCUMENT_NAME_ELEMENT = "Wxliff";
        private const string CONTEXT_ELEMENT = "Context";
        private const string CONTEXT_FILE_ATTRIBUTE = "File";
        private const string FORM_TITLE_ELEMENT = "FormTitle";
        private const string TEXT_ELEMENT = "Text";
        private const string TEXT_ID_ATTRIBUTE = "Id";
        private const string TARGET_ELEMENT = "Target";

        /// <summary>
        /// Translated texts keyed by Text Id, with newlines normalized to Environment.NewLine.
        /// </summary>
        private Dictionary<string, string> dict = new Dictionary<string, string>();
        private string formTitle;

        public LocalizedTextManager(string formPath, CultureInfo culture)
        {
            if (FileLoader.IsFilePath(formPath))
                LoadFromDirectory(formPath, culture);
            else
                LoadFromResources(formPath, culture);
        }

        private void LoadFromResources(string formPath, CultureInfo culture)
        {
            string formDirectory = FileLoader.GetResourceDirectory(formPath);
            string formName = System.IO.Path.GetFileNameWithoutExtension(formPath);
            // Resource files are matched by culture name only, such as "*de-AT.wxlf", so files for
            // other forms are read too and filtered later by each Context's File attribute.
            LoadFrom(formName, culture, (c) => FileLoader.GetResourceFiles(formDirectory, "*" + c.Name + ".wxlf"));
        }

        private void LoadFromDirectory(string formPath, CultureInfo culture)
        {
            var formDirectory = Path.GetDirectoryName(formPath);
            string formName = System.IO.Path.GetFileNameWithoutExtension(formPath);
            LoadFrom(formName, culture, (c) => Directory.GetFiles(formDirectory, "*" + c.Name + ".wxlf", SearchOption.AllDirectories));
        }

        /// <summary>
        /// For culture de-AT, files matching "*de-AT.wxlf" are read; if none exist, "*de.wxlf" is
        /// tried. The search ends when the parent is the invariant culture, which is never searched
        /// itself. Every file at the first matching level is loaded, and less specific levels are
        /// then skipped.
        /// </summary>
        private void LoadFrom(string formName, CultureInfo culture, Func<CultureInfo, string[]> files)
        {
            bool anyFileFound = false;
            do
            {
                foreach (string file in files(culture))
                {
                    anyFileFound = true;
                    LoadLocalizedTexts(file, formName);
                }

                if (anyFileFound)
                    break;

                culture = culture.Parent;
            } while (culture.Name != String.Empty);
        }

        public string GetFormTitle()
        {
            return formTitle;
        }

        public string GetText(string id)
        {
            // A missing id gives null rather than throwing.
            if (dict.ContainsKey(id))
                return dict[id];
            return null;
        }

        /// <summary>
        /// Loads the localized texts.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="formName">Name of the form.</param>
        private void LoadLocalizedTexts(string file, string formName)
        {
            string exceptionTextTemplate = StringManager.GetLogString("text_described_multiple_times");
            string exceptionText;

            // The first placeholder is filled with the literal "{0}" so that it survives for a
            // second String.Format, while the file name fills {1}.
            exceptionText = String.Format(exceptionTextTemplate, "{0}", System.IO.Path.GetFileName(file));

            using (Stream stream = FileLoader.LoadFile(file))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    reader.MoveToContent();
                    // A file whose root element is not Wxliff (in any case) is abandoned without
                    // reading further.
                    if (!CheckFormat(reader))
                        return;

                    while (reader.ReadToFollowing(CONTEXT_ELEMENT))
                    {
                        string contextFile = reader.GetAttribute(CONTEXT_FILE_ATTRIBUTE);
                        // Contexts tagged for another form are skipped; a Context with no File
                        // attribute applies to every form.
                        if (contextFile != null && contextFile != formName)
                            continue;

                        // The subtree reader parses only inside this Context; disposing it leaves
                        // the outer reader at the Context's end, so ReadToFollowing continues with
                        // the next one.
                        using (XmlReader subTree = reader.ReadSubtree())
                        {
                            if (contextFile != null)
                            {
                                // -- Context/File
                                // Contains Text or FormTitle tags; the subtree's first read
                                // gives the Context itself, so the child is the second element.

                                if (!subTree.Read() || !ReadToNextElement(subTree))
                                    return;

                                // Only the first child of a File context is checked for FormTitle;
                                // a FormTitle anywhere else is ignored because the loop below
                                // looks only for Text.
                                if (subTree.Name == FORM_TITLE_ELEMENT)
                                {
                                    // -- FormTitle/Target
                                    // Contains form title value.

                                    // Localize title
                                    if (subTree.ReadToDescendant(TARGET_ELEMENT))
                                        formTitle = subTree.ReadElementContentAsString();
                                }
                                else if (subTree.Name == TEXT_ELEMENT)
                                {
                                    // Static text - read id and translated text
                                    ExtractId(subTree, exceptionText);
                                }
                            }

                            // Reads every later Text in the Context at any depth; for a Context
                            // without File, this is the only pass.
                            while (subTree.ReadToFollowing(TEXT_ELEMENT))
                            {
                                // Read id and translated text
                                ExtractId(subTree, exceptionText);
                            }
                        }
                    }
                }
            }
        }

        private void ExtractId(XmlReader reader, string exceptionText)
        {
            // The Target content becomes the value, and a Text with no Target descendant adds
            // nothing. Duplicate handling is left to AddValueToDictionary, which receives the
            // prepared message.
            string id = reader.GetAttribute(TEXT_ID_ATTRIBUTE);
            if (reader.ReadToDescendant(TARGET_ELEMENT))
                dict.AddValueToDictionary(id, reader.ReadElementContentAsString().Replace("\n",System.Environment.NewLine), exceptionText);
        }

        private static bool ReadToNextElement(XmlReader reader)
        {
            // Skips whitespace, comments and end tags until an element start; returns false at the
            // end of the subtree.
            while (reader.Read())
            {

                if (reader.NodeType == XmlNodeType.Element)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the format.
        /// </summary>
        private static bool CheckFormat(XmlReader reader)
        {
            // Case-insensitive ordinal match on the current node's name.
            return reader.Name.Equals(DOCUMENT_NAME_ELEMENT, StringComparison.OrdinalIgnoreCase);
        }
    }
}
