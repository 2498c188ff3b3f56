/*
 * Checks ConnOptParser.GetConnectOption: how an option string becomes a normalized Conn= text,
 * which HResult a rejected option carries, and that parsing writes nothing to the console.
 */
using System;
using System.IO;
using Xunit;

namespace Velvenor.Tests
{
    public class ConnOptParserTests
    {
        [Fact]
        public void AnOptionWithoutDevIDParsesAndWritesNothing()
        {
            // Console output is swapped for a StringWriter and restored in finally, so a failing
            // assertion cannot leave other tests writing into it.
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                Assert.Equal("Conn=ETH:127.0.0.1:30040:255.255.255.255:30040",
                    ConnOptParser.ConnOptParser.GetConnectOption("Conn=eth:127.0.0.1:30040").ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("", written.ToString());
        }

        [Fact]
        public void AnEthOptionOverACOMDefaultIsEth()
        {
            // The second argument is a default COM connection; the Conn=eth in the option string
            // must win over it.
            Assert.Equal("Conn=ETH:127.0.0.1:30040:255.255.255.255:30040",
                ConnOptParser.ConnOptParser.GetConnectOption("Conn=eth:127.0.0.1:30040", new ConnOptParser.ParamConnCom()).ToString());
        }

        /// <summary>
        /// The expected value is either the normalized text or, for a rejected option, the
        /// exception's HResult in the form the catch below produces, so one theory covers both
        /// outcomes.
        /// </summary>
        [Theory]
        [InlineData("Server=127.0.0.1,Port=5001", "Conn=ETH:127.0.0.1:5001:255.255.255.255:30040")]
        [InlineData("Conn=eth:127.0.0.1,UDP=true", "Conn=UDP:127.0.0.1:30040")]
        [InlineData("Conn=com:3:38400:e:7:2", "Conn=COM:3:38400:E:7:2:0")]
        [InlineData("Conn=tcp:127.0.0.1,UDP=true", "0x80000906")]
        [InlineData("Conn=eth:127.0.0.1,COM=1", "0x80000906")]
        [InlineData("Timeout=100", "0x80000907")]
        [InlineData("Conn=com:1:9600:n:8:0.5", "0x80070057")]
        public void OptionRules(string option, string expected)
        {
            string result;
            try
            {
                result = ConnOptParser.ConnOptParser.GetConnectOption(option).ToString();
            }
            catch (Exception ex)
            {
                // X8 prints the int's bits, so a negative HResult reads as eight hex digits
                // starting with 8, matching the expected strings.
                result = string.Format("0x{0:X8}", ex.HResult);
            }
            Assert.Equal(expected, result);
        }
    }
}
