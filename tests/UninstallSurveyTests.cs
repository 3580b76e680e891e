/*
 * Round-trips survey JSON through DESEncrypt and checks its hex string helpers.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using UninstallSurvey;
using Xunit;

namespace Tests
{
    public class UninstallSurveyTests
    {
        static string SurveyJson()
        {
            return JsonConvert.SerializeObject(new UninstallReason
            {
                userid = "000",
                macip = "00:11:22:33:44:55",
                buttontype = 9.ToString(),
                totalid = "1700000000001122334455",
                reasonbuttontype = "1,3,7",
                other = "too slow",
            });
        }

        [Fact]
        public void DesEncrypt_RoundTripsTheSurveyJson()
        {
            string json = SurveyJson();
            // DesEncrypt returns ASCII hex text as bytes, so the test turns it back into raw bytes
            // with StrToHexByte before decrypting.
            byte[] hex = DESEncrypt.DesEncrypt(json);

            Assert.Equal(json, DESEncrypt.DesDecrypt(DESEncrypt.StrToHexByte(Encoding.ASCII.GetString(hex))));
        }

        [Fact]
        public void StrToHexByte_SkipsSpacesAndRejectsAnOddLength()
        {
            // Spaces are skipped and lower-case digits are accepted, while ByteToHexStr writes
            // upper case with no separators; an odd number of hex digits throws a FormatException.
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, DESEncrypt.StrToHexByte("0A ff 10"));
            Assert.Equal("0AFF10", DESEncrypt.ByteToHexStr(new byte[] { 0x0A, 0xFF, 0x10 }));
            Assert.Throws<FormatException>(() => DESEncrypt.StrToHexByte("0AF"));
        }
    }
}
