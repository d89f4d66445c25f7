/*
 * Checks how IPSxCore reads and writes a field type as XML, how the built-in types relate to the
 * default types list, and how Crypto hashes, checks and migrates passwords. ReadType puts an
 * XmlReader on the root element and hands it to the Type constructor; every parsing test here
 * reads its type that way.
 */
using System.IO;
using System.Xml;
using IPSxCore;
using Xunit;
using FieldType = IPSxCore.Type;

namespace Core.Tests
{
    public class CoreTypesTests
    {
        private static FieldType ReadType(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // MoveToContent skips the start of the document, so the reader is on the Type
                // element when it reaches the constructor.
                reader.MoveToContent();
                return new FieldType(reader);
            }
        }

        [Fact]
        public void FieldTypeRoundTripsThroughXml()
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new FieldType("Amount", BaseType.Currency).Write(writer);

            var type = ReadType(text.ToString());

            Assert.Equal("Amount", type.Name);
            Assert.Equal(BaseType.Currency, type.BaseType);
        }

        // Numeric codes come from older files; codes from 18 on are not known and are ignored.
        [Fact]
        public void FieldTypeIgnoresUnknownNumericBaseType()
        {
            // Code 25 lies past the known codes, so the base type falls back to String, just as an
            // unknown name does.
            Assert.Equal(BaseType.String, ReadType("<Type name=\"Amount\" baseType=\"25\"/>").BaseType);
        }

        [Fact]
        public void FieldTypeFallsBackToStringOnUnknownBaseType()
        {
            var type = ReadType("<Type name=\"Code\" baseType=\"Colour\"/>");

            Assert.Equal(BaseType.String, type.BaseType);
        }

        // A project's types list is Types.Default (TypesContext); the named built-ins are its entries.
        [Fact]
        public void BuiltInTypesAreTheEntriesOfTheDefaultList()
        {
            // Assert.Same checks identity: the lookup must return the very same instance, not an
            // equal copy.
            Assert.Same(Types.Default.LocalFind("String"), Types.String);
            Assert.Same(Types.Default.LocalFind("Integer"), Types.Integer);
        }

        [Fact]
        public void PasswordHashChecksTheRightPasswordOnly()
        {
            string hash = Crypto.HashPwd("s3cret!");

            // The hash carries a "hash:" prefix, and a password that differs only in the case of
            // one letter fails the check.
            Assert.StartsWith("hash:", hash);
            Assert.True(Crypto.CheckUserPwd("s3cret!", hash));
            Assert.False(Crypto.CheckUserPwd("S3cret!", hash));
        }

        [Fact]
        public void AnUndecodableStoredPasswordIsNotMigratedToAnEmptyOne()
        {
            bool migrated = true;
            // migrated starts as true so the test can show that MigratePwd clears it; the value
            // returned must not accept an empty password.
            string stored = Crypto.MigratePwd("not a stored password", ref migrated);

            Assert.False(migrated);
            Assert.False(Crypto.CheckUserPwd("", stored));
        }
    }
}
