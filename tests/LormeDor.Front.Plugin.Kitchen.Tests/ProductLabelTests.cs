/*
 * Checks that ProductLabel.GetActLabel emits one ZPL label in pure ASCII, with non-ASCII text
 * hex-escaped under ^FH, and includes barcode and expiry only when the product has them.
 */
using System;
using System.Linq;
using System.Text;
using LormeDor.Front.Plugin.Kitchen.Labels;
using Resto.Front.Api.Host;
using Xunit;

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    public class ProductLabelTests
    {
        /// <summary>
        /// Builds the expected ^FH form: UTF-8 bytes below 0x80 stay as characters, and any other
        /// byte becomes an underscore plus two lowercase hex digits.
        /// </summary>
        private static string Escaped(string text) =>
            string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b < 0x80 ? ((char)b).ToString() : "_" + b.ToString("x2")));

        [Fact]
        public void ActLabelCarriesEscapedNameBarcodeAndExpiryFromNow()
        {
            var product = new Product { Name = "Борщ", Price = 250m, ExpirationTime = new TimeSpan(1, 6, 30, 0) };
            product.Barcodes.Add(new ProductBarcodeContainer { Barcode = "4600000000017" });

            // The expiry is printed to the minute from the current time, so taking one reading
            // before the call and one after tolerates a minute rollover.
            var before = DateTime.Now.Add(product.ExpirationTime.Value).ToString("dd.MM.yy HH:mm");
            var label = ProductLabel.GetActLabel(product);
            var after = DateTime.Now.Add(product.ExpirationTime.Value).ToString("dd.MM.yy HH:mm");

            Assert.StartsWith("^XA", label);
            Assert.EndsWith("^XZ", label);
            // Exactly one piece after splitting on ^XA and skipping the leading empty part means
            // exactly one label start.
            Assert.Single(label.Split(new[] { "^XA" }, StringSplitOptions.None).Skip(1));
            Assert.True(label.All(c => c < 0x80), "every character outside ASCII is escaped");
            Assert.Contains("^FH^FD" + Escaped("Борщ") + "^FS", label);
            Assert.Contains("^BC^FD4600000000017^FS", label);
            Assert.True(label.Contains(Escaped("Годен до: ") + before) || label.Contains(Escaped("Годен до: ") + after));
        }

        [Fact]
        public void ActLabelWithoutBarcodeOrExpiryLeavesThemOut()
        {
            var label = ProductLabel.GetActLabel(new Product { Name = "Salad" });

            Assert.EndsWith("^XZ", label);
            Assert.Contains("^FH^FDSalad^FS", label);
            Assert.DoesNotContain("^BC", label);
            // Without an expiry the caption stays but the date is empty, so the field closes right
            // after it.
            Assert.Contains(Escaped("Годен до: ") + "^FS", label);
        }
    }
}
