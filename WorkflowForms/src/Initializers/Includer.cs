/*
 * Loads a form's XML document and merges into it every document listed under
 * Form/Includes/Include, recursing through their own includes. Each path is resolved with
 * form.GetPath and recorded in a set shared across the recursion, so a file reached twice,
 * including through a cycle, is loaded only once. Top-level sections of an included form are
 * merged by element name: children go into an existing section of the same name, or the whole
 * section is copied when none exists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;
using WorkflowForms.Exceptions;

namespace WorkflowForms.Initializers {
	public class Includer {
		static XmlDocument EmptyDocument = new XmlDocument();
		/// <summary>
		/// Stays the shared empty document when the path was already included, so merging it adds
		/// nothing.
		/// </summary>
		internal XmlDocument Document { get; } = Includer.EmptyDocument;

		const string PATH_ATTRIBUTE = "Path";

		readonly IWorkflowForm form;
		readonly string path;

		public Includer(IWorkflowForm form, string path) : this(form, path, new HashSet<string>()) { 
		}

		public Includer(IWorkflowForm form, string path, HashSet<string> included) {
			this.form = form;
			this.path = path;
			var formPath = form.GetPath(path);
			if (!included.Contains(formPath)) {
				included.Add(formPath);
				try {
					Document = LoadDocument(formPath);
				} catch (Exception e) {
					var message = StringManager.GetLogString("document_load_error");
					// Any load or parse failure is rethrown as InvalidXmlException, with the
					// unresolved path in the message.
					throw new InvalidXmlException(string.Format(message, path), e);
				}

				foreach (XmlElement element in Document.SelectNodes("Form/Includes/Include")) {
					if (element.NodeType == XmlNodeType.Element) {
						var includedPath = XmlParser.GetRequiredAttributeValue<string>(form, element, string.Empty, PATH_ATTRIBUTE);
						Include(includedPath, included);
					}
				}
			}
		}

		void Include(string path, HashSet<string> included) {
			var includedInitializer = new Includer(form, path, included);
			var includedFormPatternMain = "/Form/*[not(self::Includes)]";
			var includedNodes = includedInitializer.Document.SelectNodes(includedFormPatternMain);
			foreach (XmlNode includedNode in includedNodes) {
				var formPathPattern = "/Form/" + includedNode.Name;
				// Only the first matching section receives the children when the host holds
				// several with this name.
				var existingContainer = Document.SelectSingleNode(formPathPattern);
				if (existingContainer == null) {
					// Nodes from another document must be imported before they can be appended
					// here.
					var node = Document.ImportNode(includedNode, deep: true);
					Document.DocumentElement.AppendChild(node);
				} else {
					foreach (XmlNode includedChild in includedNode.ChildNodes) {
						var importedNode = Document.ImportNode(includedChild, deep: true);
						existingContainer.AppendChild(importedNode);
					}
				}
			}
		}
		
		XmlDocument LoadDocument(string path) {
			var formPath = form.GetPath(path);
			var document = new XmlDocument();
			using (var stream = FileLoader.LoadFile(formPath)) {
				document.Load(stream);
			}
			return document;
		}
	}
	
}
