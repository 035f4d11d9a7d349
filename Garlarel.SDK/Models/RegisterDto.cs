/*
 * Registration request shapes: one for a new account with platform and anonymous flag, one
 * carrying email, old password and a confirmed new password.
 */
namespace Garlarel.SDK.Models
{
    public class RegisterDto
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public bool IsAnonymous { get; set; }
        public PlatformOrigin Platform { get; set; }
    }

    public class RegisterAnonymousDto
    {
        public string Email { get; set; }
        public string OldPassword { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
