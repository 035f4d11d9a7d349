/*
 * Declares the password, anonymous and Google sign-ins, logout and anonymous-account registration;
 * each bool reports success.
 */
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
	public interface IAuthService
	{
		Task<bool> LoginAsync(string username, string password);
		Task<bool> AnonymousLoginAsync();
		Task LogoutAsync();
        Task<bool> GoogleLoginAsync(string accessCode);
		Task<bool> RegisterAnonymous(string email, string oldPassword, string password, string confirmPassword);
	}
}
