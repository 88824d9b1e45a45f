/*
 * Checks that a missing or malformed license loads as null rather than failing, and how OtpUtils
 * splits the public prefix off an OTP.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key;
using System.IO;
using System.Text;
using Xunit;

namespace Misaria.Norterel.Standalone.Common.Tests
{
    public class LicenseAndOtpTests : TempDataFolder
    {
        [Fact]
        public void WithoutStoredLicenseDefineIsNotValid()
        {
            // The base class gives an empty data folder, so no license file exists.
            Assert.Null(StandaloneLicenseDefine.Instance);
            Assert.False(StandaloneLicenseDefine.IsDefineValid);
        }

        [Theory]
        [InlineData("this is not xml")]
        [InlineData("<StandaloneLicenseDefine><OrganizationId>1</OrganizationId><LicenseCode>X</LicenseCode></StandaloneLicenseDefine>")]
        public void StreamThatIsNoLicenseLoadsAsNull(string content)
        {
            Assert.Null(StandaloneLicenseDefine.LoadLicenseDefine(new MemoryStream(Encoding.UTF8.GetBytes(content))));
        }

        [Fact]
        public void PrefixIsThePublicIdBeforeTheOtpBody()
        {
            // With 12 characters ahead of a 32-character body, those 12 come back; an empty string
            // or the body alone yields null.
            Assert.Equal("cccccclhtbjd", OtpUtils.GetPrefix("cccccclhtbjd" + new string('v', 32)));
            Assert.Null(OtpUtils.GetPrefix(""));
            Assert.Null(OtpUtils.GetPrefix(new string('v', 32)));
        }
    }
}
