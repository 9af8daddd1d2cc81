// Stand-in for Google.Apis.Plus.v1.PlusService of the Google+ API client, which is not served (the
// API itself is shut down). For Google sign-in it reads the signed-in account's profile through the
// served OAuth2 v2 client (Oauth2Service.Userinfo) and hands it back as a Person.
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Apis.Oauth2.v2;
using Google.Apis.Plus.v1.Data;
using Google.Apis.Services;

namespace Google.Apis.Plus.v1
{
    public class PlusService
    {
        public static class Scope
        {
            public static readonly string UserinfoProfile = Oauth2Service.Scope.UserinfoProfile;
            public static readonly string UserinfoEmail = Oauth2Service.Scope.UserinfoEmail;
            /// <summary>
            /// Unlike the Google+ client, where PlusMe and PlusLogin are the Google+ plus.me and
            /// plus.login scopes, here PlusMe asks for the OpenID scope and PlusLogin for the
            /// profile scope.
            /// </summary>
            public static readonly string PlusMe = Oauth2Service.Scope.Openid;
            public static readonly string PlusLogin = Oauth2Service.Scope.UserinfoProfile;
        }

        public PlusService(BaseClientService.Initializer initializer)
        {
            People = new PeopleResource(new Oauth2Service(initializer));
        }

        public PeopleResource People { get; }

        public class PeopleResource
        {
            private readonly Oauth2Service _service;

            internal PeopleResource(Oauth2Service service) => _service = service;

            /// <summary>
            /// Only "me", the signed-in account, can be read.
            /// </summary>
            public GetRequest Get(string userId) => new GetRequest(_service);
        }

        public class GetRequest
        {
            private readonly Oauth2Service _service;

            internal GetRequest(Oauth2Service service) => _service = service;

            public Person Execute() => ExecuteAsync().GetAwaiter().GetResult();

            public async Task<Person> ExecuteAsync()
            {
                var info = await _service.Userinfo.Get().ExecuteAsync();
                // Each Emails entry sets only Value, while the Google+ client's entries also carry
                // a Type.
                return new Person
                {
                    Id = info.Id,
                    DisplayName = info.Name,
                    Emails = info.Email == null ? new List<Person.EmailsData>() : new List<Person.EmailsData> { new Person.EmailsData { Value = info.Email } },
                    Name = new Person.NameData { GivenName = info.GivenName, FamilyName = info.FamilyName },
                    Image = new Person.ImageData { Url = info.Picture }
                };
            }
        }
    }
}

namespace Google.Apis.Plus.v1.Data
{
    public class Person
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public IList<EmailsData> Emails { get; set; }
        public NameData Name { get; set; }
        public ImageData Image { get; set; }

        public class EmailsData { public string Value { get; set; } }
        public class NameData { public string GivenName { get; set; } public string FamilyName { get; set; } }
        public class ImageData { public string Url { get; set; } }
    }
}
