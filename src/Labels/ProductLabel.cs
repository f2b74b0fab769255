/*
 * Builds a ZPL print job for a product label as one string and returns it with every multi-byte
 * character hex-escaped. GetActLabel reads the product's first barcode, expiration span, name,
 * price, weight text and description. It appends ZPL commands for a logo, text lines, a QR code
 * and an optional barcode between ^XA and ^XZ, then passes the whole job through ReturnZpl. Text
 * fields use ^FH with the default underscore indicator and ^CI28, so the printer turns each _xx
 * sequence back into UTF-8 bytes.
 */
using Resto.Front.Api.Data.Assortment;
using System;
using System.Linq;
using System.Text;

namespace LormeDor.Front.Plugin.Kitchen.Labels
{
    public static class ProductLabel
    {
        /// <summary>
        /// Prepares text for ^FH. Each distinct character whose UTF-8 form takes more than one byte
        /// is replaced everywhere by an underscore plus two lowercase hex digits per byte, so é (C3
        /// A9) becomes _c3_a9. ASCII characters, including the graphic data, pass through
        /// unchanged.
        /// </summary>
        private static string ReturnZpl(string newZplCommand)
        {
            // Distinct keeps each character once, and Replace then rewrites all its occurrences in
            // one pass.
            var chars = newZplCommand.Distinct()
                .Select(c => c.ToString())
                .Select(c => new
                {
                    key = c,
                    UTF8Bytes = Encoding.UTF8.GetBytes(c)
                }).Where(c => c.UTF8Bytes.Length > 1).ToList();
            foreach (var c in chars)
            {
                var newChars = string.Join("",c.UTF8Bytes.Select(b => "_" + BitConverter.ToString(new byte[] {b}).ToLower()));
                newZplCommand = newZplCommand.Replace(c.key, newChars);
            }
            return newZplCommand;
        }
        public static string GetActLabel(IProduct product)
        {
            // Only the first barcode container is used. With none, the string stays empty and the
            // barcode field is left off the label.
            var barcode = "";
            if (product.BarcodeContainers.Count > 0)
            {
                barcode = product.BarcodeContainers[0].Barcode;
            }
            var expiryDate = "";
            if (product.ExpirationTime.HasValue)
            {
                // The span's days, hours and minutes are read back from their two-digit text and
                // added to the current time, so a span of 1 day 6 h 30 min printed at 10:00 gives
                // 16:30 the next day. Without a span, the expiry line prints nothing after the
                // colon.
                var days = Convert.ToDouble(product.ExpirationTime.Value.ToString("dd") );
                var hours = Convert.ToDouble(product.ExpirationTime.Value.ToString("hh"));
                var minutes = Convert.ToDouble(product.ExpirationTime.Value.ToString("mm"));
                var date = System.DateTime.Now;
                date = date.AddDays(days);
                date = date.AddHours(hours);
                date = date.AddMinutes(minutes);
                expiryDate = date.ToString("dd.MM.yy HH:mm");
            }
            var commands = string.Empty;
            commands += "^XA";
            commands += "^FO20,10";         //начало логотип
            commands += "^GFA,2040,2040,40,,::J07818,I03FC383,I0FFC383,001FFC383K0601C,003FF838306I0F03C,007FF838306I0F83C,0078F07838J0F87CgP0F8,0070F07838J0FC7C3060FC0FC3FX01FC,00F0E0783CJ0FCFC70E1FF1FE7FCW03FEJ01E00F8M078,00F9F1FC7EJ0IFC70F1CF1E0F3CW03FFJ01E01FN078,00NFCI0IFC78F3C79E0F1CW03FFJ01E03FN078,00OF800IFC7FF3879C0E1CW03FFJ01E03EN078,00OF800F79C7FF3879C0E1CW03FFJ01E07CN078,001IF8IF8I0E11C7FF3879C0E1CW03FEJ01E0F8N078,I03FC03FEJ0E01C78F3C71C0F1CL030018L01FEJ01E0F8N0F8,I01F800F8J0E01C70F1FF1C07FCL01803M01FCJ01E1F001FC7001FEI03F8,J0F800F8J0E01C7061FE1C07F8M0C06K01F0F87E001E3E003IF007FF800FFE,0060F070703I0601830607C0801FN060CK07FC70FF001FFC007IF81IFE01IF,00707078707gL0338K07FC01FF801FFC00JF83JF03IF8,00F070FCF078gK01FL0FFE03FF801FF801F87F83JF03E0F8,00F870IF0F8gK01EL0IF07FF801FF801F01F87C78F87C07C,00F870IF0F8gK01EL0IF07FF801FF803E00F87878787803C,00F870IF0F8gK01FL0FFE03FF801FFC03C00F8F8787C7807C,00F070FCF078gK03B8K07FC01FF801F7E03C00F8F0787CJFC,00707070707gL060CK07F870FF001E3E03C00F8F0783CJFC,0020FI078J01E00E0070070038N0C04K01F0F87E001E1F03C00F8F0787CJFC,J0F800F8J07FC3FC1FC1FE0FE0FFJ01807M01FCJ01E0F83C00F8F8787C7E,I01FC01FCJ07FC7FC3FE3FE1FF0FFJ01001M01FEJ01E0F83E00F878787878,I03FE03FEJ07BC79E38E3CF1C71C7U03FEJ01E07C1F01F87C78F87C,007NFI071C70E7803873C01C7U03FFJ01E03E1F83F87JF03E07,007NFI071C70E7803873C00FFU03FFJ01E01F0JF83JF03IF8,007NFI071C70E7803873C00FFU03FFJ01E01F07IF81IFE01IF8,007E3FFE0FFI071C70E3803873C007FU03FFJ01E00F87IF80IFC00IF,007007F003FI0F1C79E3DE3CF1EF0F7U03FEK0E00701FC7001FEI03FC,002003E003E001E1C3FC3FE1FE1FF0E7U01FEW0FC,K03C003E001C1C3F81FC1FC0FE1C3V0F8W078,I01C3C1838hV078,I01E7C1C1hW078,I01FFC1ChX078,iM078,:,::::::^FS";

            commands += "^CF0,60";
            // Maps font T to a font file stored on the printer, and ^CI28 switches field data to
            // UTF-8, which the hex escapes rely on. The same pair is repeated before later text
            // blocks.
            commands += "^CWT,E:TT0003M_.FNT";
            commands += "^CI28";

            commands += "^CF0,25"; //измененный размер наименование блюда
            commands += "^FO55,65"; //измененный координаты наименование блюда
            commands += $"^FH^FD{product.Name}^FS";
            commands += "^CF0,15";
            commands += "^CWT,E:TT0003M_.FNT";
            commands += "^CI28";
            commands += "^CW0,15";
            commands += "^FO40,100";
            commands += "^FH^FDИзготовлено: " + DateTime.Now.ToString("dd.MM.yy HH:mm") + "^FS";
            commands += "^FO40,120^FH^FDГоден до: " + expiryDate + "^FS";
            // The price is rounded to two places and formatted with the current culture's decimal
            // separator.
            commands += string.Format("^FO40,138^CF0,20^FH^FDЦена: {0}р^FS" , Math.Round( product.Price , 2));
            commands += "^CF0,15";
            commands += "^CWT,E:TT0003M_.FNT";
            commands += "^CI28";
            commands += "^CW0,15";
            commands += "^FO40,160";
            // The weight text comes from the product's ForeignName.
            commands += "^FH^FDВес: " + product.ForeignName + "^FS";
            commands += "^FO40,180^FH^FDПродукт в открытой упаковке не хранить.^FS";
            commands += "^FO37,200^FH^FD Продукт готов к употреблению.Может содержать следы горчицы, ^FS";
            commands += "^FO37,220^FH^FD орехов, кунжута, молочных продуктов, ракообразных, рыбы,^FS";
            commands += "^FO37,240^FH^FD злаков, содержащих глютен^FS";
            // ^FB wraps the description in a block 400 dots wide, up to seven lines, left aligned.
            commands += $"^FO40,260^FB400,7,1,L^FH^FD{product.DescriptionForeign}^FS";
            commands += "^FO40,340^FH^FDПроизведено:ООО«ПРИМЕР», юр.адрес: 000000,г. Город,^FS";
            commands += "^FO40,360^FH^FDул. Примерная, д. 1, стр. 1, 1 этаж, пом. I,^FS";
            commands += "^FO40,380^FH^FDком. № 1 Адрес изготовителя:000000 г Город,^FS";
            commands += "^FO40,400^FH^FDпр-кт Примерный, д. 1^FS";
            commands += "^FO45,420^FH^FDМного^FS";
            commands += "^FO40,440^FH^FD Впечатлений?^FS";
            commands += "^FO45,460^FH^FDОставьте отзыв:^FS";

            // QR code at magnification 2. ^FH\ makes backslash the hex indicator here, so
            // underscores in the configured URL print literally.
            commands += "^FT250,510^BQN,2,2^FH\\^FDLA," + Properties.Configuration.Default.UrlForQr + "^FS";
            commands += "^FO50,50^FT355,490^GFA,462,462,6,,::0FE0FFE0FE,0FF0FFE0FE,0FE0FFE0FE,0F00F1E0F,0F00F0E0F,:::::::0F00F1E0F,0F80FBE0F,0FF0FFE0F,:0FE0FFE0F,0F00F1E0F,:0F00F0E0F,:::::::0FC0F0E0FC,0FF0F0E0FE,:,:::07JFE04,0NF8,0CJ07FF8,0CJ03FF8,::::0CJ03FE8,0CJ03008,:::0CJ03018,0CJ03078,0CJ030F,0CJ030E,0EJ060E,06J060E,07J0C0E,03800380E,01E00700E,007E7C00E,001EFI0E,I0EEI0E,I06CI0E,:::I0EEI0E,I0C6I0E,001C7I0E,00383800E,00701E00E,07C00FC0E,,::::^FS";
            if (!string.IsNullOrEmpty(barcode))
            {
                // ^BY sets module width 2 and bar height 22 before a Code 128 barcode.
                commands += "^BY2,1,22^FO40,510^BC^FD" + barcode + "^FS"; // штрихкод изделия
            }
            commands += "^XZ";
            // Escaping runs last so that product fields and fixed Russian text are all covered.
            return ReturnZpl(commands);

        }
    }
}
