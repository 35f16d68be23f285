// Stand-in for PrincipalLibrary.Security.Principal and UserIdentity of the maker's Principal module: the signed-in user
// of the thread (Csla.ApplicationContext.User) and the roles it holds. The host program signs in by setting
// ApplicationContext.User = new Principal(new UserIdentity(login, roles) { GrupoGerencialId = group }).
using System;
using System.Security.Principal;
using Csla;

namespace PrincipalLibrary.Security
{
    [Serializable]
    public class UserIdentity : IIdentity
    {
        private readonly string _name;
        private readonly string[] _roles;

        public UserIdentity(string name, params string[] roles)
        {
            _name = name ?? string.Empty;
            _roles = roles ?? new string[0];
        }

        public string Name { get { return _name; } }
        public string AuthenticationType { get { return "PrincipalLibrary"; } }
        public bool IsAuthenticated { get { return _name.Length > 0; } }

        /// <summary>The roles (permission names) the user holds.</summary>
        public string[] Roles { get { return _roles; } }

        /// <summary>The management group the user works in.</summary>
        public Guid GrupoGerencialId { get; set; }
    }

    [Serializable]
    public class Principal : IPrincipal
    {
        private readonly UserIdentity _identity;

        public Principal(UserIdentity identity)
        {
            _identity = identity;
        }

        public IIdentity Identity { get { return _identity; } }

        public bool IsInRole(string role) { return Array.IndexOf(_identity.Roles, role) >= 0; }

        /// <summary>The identity of the user signed in on this thread; null when no one signed in through Principal.</summary>
        public static UserIdentity UserIdentity
        {
            get
            {
                var principal = ApplicationContext.User as Principal;
                return principal == null ? null : principal._identity;
            }
        }
    }
}
