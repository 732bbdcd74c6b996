/*
 * Contract for objects that expose a password held as a SecureString.
 */
using System.Security;

namespace LoginModule.Model
{
    interface IHavePassword
    {
        SecureString Password { get; }
    }
}
