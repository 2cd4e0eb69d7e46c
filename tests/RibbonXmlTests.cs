/*
 * Checks the three add-ins' ribbon XML against their ribbon classes without loading any add-in
 * code. It opens each DLL with a PEReader, takes its manifest resources as text from the CLI
 * resources directory, and parses the ribbon XML among them. It decodes the ribbon class's public
 * methods from metadata into "Return(Param,...)" strings, using TypeNames. For every callback
 * attribute, Expected gives the signature Office uses, and a method of that name must end with it.
 * The XML must also declare a fixed set of control ids and one tab with the expected label and
 * tag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each add-in's ribbon XML, read from the built add-in's manifest under the name its GetCustomUI asks
    /// for, names only callbacks its ribbon class has with the parameters Office calls them with, and every
    /// control id that the Office layer and the ribbons invalidate. The ribbon classes hold WPF windows in
    /// their fields, so they are read from metadata and never loaded.
    /// </summary>
    public class RibbonXmlTests
    {
        /// <summary>
        /// Full name as TypeNames renders a referenced type: namespace, dot, type name.
        /// </summary>
        private const string Control = "Microsoft.Office.Core.IRibbonControl";

        [Theory]
        [InlineData("MilaLio", "WordRibbon")]
        [InlineData("CyraNex", "XLSRibbon")]
        [InlineData("SolnoTo", "PPTRibbon")]
        public void RibbonXml_BindsOnlyCallbacksTheRibbonHas(string pstrAddIn, string pstrRibbon)
        {
            // Reads the DLL from the test output directory. Disposing the PEReader also closes the
            // file stream it was given.
            using (PEReader lobjPE = new PEReader(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pstrAddIn + ".dll"))))
            {
                MetadataReader lobjMd = lobjPE.GetMetadataReader();
                Dictionary<string, string> lobjResources = ReadResources(lobjPE, lobjMd);
                // Only the resource's presence is checked. Its binary content is read as text but
                // never used.
                Assert.Contains(pstrAddIn + ".Properties.Resources.resources", lobjResources.Keys);
                // The key is the add-in namespace, the ribbon class name and ".xml", e.g.
                // "MilaLio.WordRibbon.xml". A missing key throws KeyNotFoundException.
                XDocument lobjXml = XDocument.Parse(lobjResources[pstrAddIn + "." + pstrRibbon + ".xml"]);

                // Single fails when no type, or more than one type, has this namespace and name.
                TypeDefinition lobjType = lobjMd.TypeDefinitions.Select(h => lobjMd.GetTypeDefinition(h))
                    .Single(t => lobjMd.GetString(t.Namespace) == pstrAddIn && lobjMd.GetString(t.Name) == pstrRibbon);
                // public method name -> "return(param,param)"
                ILookup<string, string> lobjMethods = lobjType.GetMethods().Select(h => lobjMd.GetMethodDefinition(h))
                    .Where(m => (m.Attributes & MethodAttributes.MemberAccessMask) == MethodAttributes.Public)
                    .ToLookup(m => lobjMd.GetString(m.Name), m =>
                    {
                        // No generic context is needed; generic parameters render as "!n" or
                        // "!!n".
                        MethodSignature<string> lobjSig = m.DecodeSignature(new TypeNames(lobjMd), null);
                        // A getVisible callback taking an IRibbonControl, for example, yields
                        // "Boolean(Microsoft.Office.Core.IRibbonControl)". Overloads sit side by
                        // side under one name in the lookup.
                        return lobjSig.ReturnType + "(" + string.Join(",", lobjSig.ParameterTypes) + ")";
                    });

                foreach (XElement lobjElement in lobjXml.Descendants())
                {
                    foreach (XAttribute lobjAttribute in lobjElement.Attributes())
                    {
                        // A null result means the attribute, such as id or label, names no
                        // callback and is skipped.
                        string lstrExpected = Expected(lobjElement.Name.LocalName, lobjAttribute.Name.LocalName);
                        if (lstrExpected != null)
                        {
                            // A name with no public method gives an empty group, so Any is false
                            // and the message shows "[]". EndsWith allows getImage, whose expected
                            // text has no return type, to match any return type.
                            Assert.True(lobjMethods[lobjAttribute.Value].Any(s => s.EndsWith(lstrExpected)),
                                pstrRibbon + ": " + lobjAttribute.Name + "=\"" + lobjAttribute.Value + "\" needs a public " + lstrExpected +
                                "; has [" + string.Join(" ", lobjMethods[lobjAttribute.Value]) + "]");
                        }
                    }
                }

                // Collects the ids of elements at every depth, including groups and menus as well
                // as buttons.
                List<string> lobjIds = lobjXml.Descendants().Select(e => (string)e.Attribute("id")).Where(i => i != null).ToList();
                foreach (string lstrId in new[] { "tglbtnSocial", "btnCoAuther", "menuUpdate", "btnSaveandPublish", "btnSaveAs", "btnOpen",
                    "menuOnLineOffLine", "btnOnLineOffLine", "btnSettings", "btnSaveLocal", "btnFileUpdates" })
                {
                    // Ids that code outside the XML refers to by name must be declared in each
                    // ribbon.
                    Assert.Contains(lstrId, lobjIds);
                }
                // OfficeApplication.InitializeRibbonTab looks the tab up by this label; GetVisible shows it by this tag.
                XElement lobjTab = lobjXml.Descendants().Single(e => e.Name.LocalName == "tab");
                Assert.Equal("FenroDor", (string)lobjTab.Attribute("label"));
                // Single fails unless the ribbon has exactly one tab element.
                Assert.Equal("FenroDor", (string)lobjTab.Attribute("tag"));
            }
        }

        /// <summary>The signature (return and parameters) Office calls a callback attribute with; null for other attributes.</summary>
        private static string Expected(string pstrElement, string pstrAttribute)
        {
            // The result depends only on the attribute name, except for onAction, where the
            // element decides the parameters.
            switch (pstrAttribute)
            {
                case "onLoad": return "Void(Microsoft.Office.Core.IRibbonUI)";
                case "getVisible":
                case "getEnabled":
                case "getPressed": return "Boolean(" + Control + ")";
                case "getLabel": return "String(" + Control + ")";
                case "getImage": return "(" + Control + ")";
                case "onAction":
                    // Toggle buttons and check boxes pass their pressed state as a second Boolean
                    // argument; other controls pass only the control.
                    return pstrElement == "toggleButton" || pstrElement == "checkBox" ? "Void(" + Control + ",Boolean)" : "Void(" + Control + ")";
                default: return null;
            }
        }

        private static Dictionary<string, string> ReadResources(PEReader pobjPE, MetadataReader pobjMd)
        {
            Dictionary<string, string> lobjResult = new Dictionary<string, string>();
            // The block starts at the CLI header's resources directory. Each manifest resource's
            // Offset is relative to that start.
            PEMemoryBlock lobjBlock = pobjPE.GetSectionData(pobjPE.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress);
            foreach (ManifestResourceHandle lobjHandle in pobjMd.ManifestResources)
            {
                ManifestResource lobjResource = pobjMd.GetManifestResource(lobjHandle);
                BlobReader lobjReader = lobjBlock.GetReader();
                lobjReader.Offset = (int)lobjResource.Offset;
                // Each entry is a 4-byte length followed by that many bytes.
                byte[] lbytData = lobjReader.ReadBytes(lobjReader.ReadInt32());
                // The text is decoded with StreamReader's default UTF-8, which detects a byte
                // order mark. A repeated resource name keeps the last entry.
                lobjResult[pobjMd.GetString(lobjResource.Name)] = new StreamReader(new MemoryStream(lbytData)).ReadToEnd();
            }
            return lobjResult;
        }

        /// <summary>Names the types of a signature: primitives by their code (Void, Boolean, String), others by full name.</summary>
        private sealed class TypeNames : ISignatureTypeProvider<string, object>
        {
            private readonly MetadataReader mobjMd;

            public TypeNames(MetadataReader pobjMd)
            {
                mobjMd = pobjMd;
            }

            /// <summary>
            /// Primitives are named by their PrimitiveTypeCode member, so void and bool render as
            /// "Void" and "Boolean".
            /// </summary>
            public string GetPrimitiveType(PrimitiveTypeCode typeCode) { return typeCode.ToString(); }
            public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
            {
                TypeDefinition lobjType = reader.GetTypeDefinition(handle);
                return reader.GetString(lobjType.Namespace) + "." + reader.GetString(lobjType.Name);
            }
            public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
            {
                TypeReference lobjType = reader.GetTypeReference(handle);
                return reader.GetString(lobjType.Namespace) + "." + reader.GetString(lobjType.Name);
            }
            /// <summary>
            /// Type specifications all render as "?". No callback signature checked here uses one.
            /// </summary>
            public string GetTypeFromSpecification(MetadataReader reader, object context, TypeSpecificationHandle handle, byte rawTypeKind) { return "?"; }
            public string GetSZArrayType(string elementType) { return elementType + "[]"; }
            /// <summary>
            /// Arrays render as "[,]" whatever their rank, because the shape is ignored.
            /// </summary>
            public string GetArrayType(string elementType, ArrayShape shape) { return elementType + "[,]"; }
            public string GetByReferenceType(string elementType) { return elementType + "&"; }
            public string GetPointerType(string elementType) { return elementType + "*"; }
            public string GetPinnedType(string elementType) { return elementType; }
            public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) { return unmodifiedType; }
            /// <summary>
            /// Type arguments are dropped, so every instantiation of a generic type renders as the
            /// generic type alone.
            /// </summary>
            public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) { return genericType; }
            public string GetGenericMethodParameter(object context, int index) { return "!!" + index; }
            public string GetGenericTypeParameter(object context, int index) { return "!" + index; }
            public string GetFunctionPointerType(MethodSignature<string> signature) { return "fn"; }
        }
    }
}
