/*
 * Checks how VWRegistry reads and prints registry text. Text parses into a tree rooted at the
 * first section: subnodes and keys are reached by name through SubNodes and SubKeys, and
 * Root.ToString prints the sections back. FindSubNode resolves full key paths, and text that
 * breaks the format throws FormatException.
 */
namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using UltraViewEVP.Configuration.Registry;
    using Xunit;

    /// <summary>
    /// Reading and writing the registry text.
    /// </summary>
    public class RegistryTests
    {
        /// <summary>
        /// Nested sections, escaped texts and dwords come back as the same text.
        /// </summary>
        [Fact]
        public void RegistryTextRoundTrips()
        {
            // Root.ToString must reproduce this exactly: a blank line after each section, keys in
            // input order, backslashes and quotes escaped, and dwords as eight lowercase hex
            // digits.
            string text = "[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]\n\"Path\"=\"C:\\\\Logs\"\n\n"
                + "[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\A]\n\"Quote\"=\"say \\\"hi\\\"\"\n\"Count\"=dword:0000001f\n\"Minus\"=dword:ffffffff\n\n"
                + "[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\A\\B]\n\n";
            // The REGEDIT4 header goes only on the input, and the expected text has none, so the
            // printer drops it. The second parse at 166 shows that header-less text is accepted
            // too.
            VWRegistry registry = new VWRegistry("REGEDIT4\n\n" + text);

            Assert.Equal(text, registry.Root.ToString());
            Assert.Equal(text, new VWRegistry(registry.Root.ToString()).Root.ToString());
            VWRegistryNode a = registry.Root.SubNodes["A"];
            Assert.Equal("say \"hi\"", a.SubKeys["Quote"].KeyValueStr);
            // Dwords come back as signed 32-bit decimals: 0000001f reads as 31 and ffffffff as -1.
            Assert.Equal("31", a.SubKeys["Count"].KeyValueStr);
            Assert.Equal("-1", a.SubKeys["Minus"].KeyValueStr);
            // A key in the first section belongs to Root itself, and its doubled backslash is read
            // back as one.
            Assert.Equal(@"C:\Logs", registry.Root.SubKeys["Path"].KeyValueStr);
        }

        /// <summary>
        /// FindSubNode follows a full path, and AddSubNode gives back the node already there.
        /// </summary>
        [Fact]
        public void NodesAreFoundByFullPathAndNotAddedTwice()
        {
            // There is no section for A of its own, yet A is reachable, so parsing the A\B section
            // creates the intermediate node.
            VWRegistry registry = new VWRegistry("[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]\n[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\A\\B]\n");
            VWRegistryNode b = registry.Root.SubNodes["A"].SubNodes["B"];

            Assert.Same(b, registry.Root.FindSubNode(@"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo\A\B"));
            Assert.Same(registry.Root, registry.Root.FindSubNode(@"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo"));
            // A missing child and a path outside the root both give null rather than throwing.
            Assert.Null(registry.Root.FindSubNode(@"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo\A\C"));
            Assert.Null(registry.Root.FindSubNode(@"HKEY_LOCAL_MACHINE\SOFTWARE\Other"));
            Assert.Same(b, registry.Root.SubNodes["A"].AddSubNode("B"));
        }

        /// <summary>
        /// Text that is not registry text is refused.
        /// </summary>
        [Fact]
        public void MalformedTextIsRefused()
        {
            // Three refusals: a key before any section, an unterminated quoted value, and a
            // section that is not under the first section's path.
            Assert.Throws<FormatException>(() => new VWRegistry("\"Key\"=\"outside a section\""));
            Assert.Throws<FormatException>(() => new VWRegistry("[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]\n\"Key\"=\"open"));
            Assert.Throws<FormatException>(() => new VWRegistry("[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]\n[HKEY_CURRENT_USER\\Other]"));
        }
    }
}
