/*
 * Splits the public prefix off an OTP by removing the fixed-length body at its end.
 */
namespace Misaria.Norterel.Standalone.Common.Key
{
    /// <summary>OTPの操作。</summary>
    public static class OtpUtils
    {
        /// <summary>公開IDに続くOTP本体の長さ。</summary>
        private const int OtpBodyLength = 32;

        /// <summary>OTPからプレフィックス（公開ID）を取得する。</summary>
        /// <param name="otp">OTP</param>
        /// <returns>プレフィックス。OTP本体より短い場合はnull</returns>
        public static string GetPrefix(string otp)
        {
            // An OTP of 32 characters or fewer has no prefix; for 44 characters, the first 12 are
            // returned.
            if (otp == null || otp.Length <= OtpBodyLength)
            {
                return null;
            }

            return otp.Substring(0, otp.Length - OtpBodyLength);
        }
    }
}
