/*
 * Runs the PDF converter's non-public static Main through reflection and checks the exit code it
 * returns for a given command line.
 */
using System;
using System.Reflection;
using Xunit;

namespace Programs.Tests
{
    /// <summary>The PDF converter's command line (the conversion itself needs the WPF-bound settings).</summary>
    public class PdfConverterTests
    {
        private static int Run(params string[] args)
        {
            var main = Assembly.Load("IPS12PdfConverter").GetType("Pdf.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Main returns an int, so the boxed result is unboxed here; an exception thrown inside
            // Main reaches the test wrapped in a TargetInvocationException.
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void TooFewArgumentsIsASyntaxError()
        {
            // Two switches alone are too few for the converter, and Main answers with exit code 1.
            Assert.Equal(1, Run("/c:count", "/s:in.pdf"));
        }
    }
}
