// Stand-in for the maker's web services (radio catalogue, account, licence, trial, store, update, offers, feedback,
// tracking, remote config), which can't be had. One loopback server answers for all of their hosts; the program is
// pointed at it by the BOOM3D_SERVER environment variable (see Constants.cs), a test client also by a base address.
//
//   dotnet run --project stubs/VendorServer -- --urls http://127.0.0.1:5080
//
// Paths (JSON bodies; replies camelCase; a client keeps the path and swaps the host of its Constants address):
//   Feedback    POST /faq/lib/contactsupport-mailer-app.php          (Constants.FeedbackUrl) {email, message, ...}
//                    -> {status:"1"} sent, {status:"0"} bad e-mail, {status:"2"} empty message
//   Offers      POST /wininappoffer/checkinappoffer_v2               (Constants.NotificationUrl) {country, user_type,
//                    trial_day, expired_day, ...} -> {notifications:[...]} from data/offers.json
//               POST /wininappoffer/checkinappoffer                  (Constants.OfferNotificationUrl, older Track.cs)
//                    -> {OfferAvailable, InvokeAfter, OfferTitle, OfferCoupon, OfferDesc}
//               GET  /news                                           the page a General offer's cta_url opens
//   Update      POST /app/update          UpdateArgs -> UpdateResponse {isUpdateAvailable, appVersionAvailable,
//                    downloadURL, releaseNotes, isNetUpdateRequired} against data/version.json; 400 on a bad version
//               GET  /app/update/download/{version}                 placeholder installer bytes
//   Tracking    POST /app/track/launch    TrackLaunchArgs  -> {status:"ok", launches:n}; 400 without winSerial
//               POST /app/track/install   TrackInstallArgs -> {statusCode:"Authenticated"} for a new device,
//                    {statusCode:"AlreadyInstalled"} for a known one; 400 without deviceId
//               POST /tracking/launch, /tracking/install             (Constants.TrackLaunch, LaunchCompleteUrl)
//   Config      GET  /app/config?country=XX   data/config.json defaults with the country's overrides
//               (rateAndReviewPromptCount, isMassiveEnabled, massiveVersion, massiveDownloadUrl,
//               microsoftStoreModelChangeDateTimeUtc)
//   Account     (host Constants.BaseLoginUrl) POST api/auth/token, api/register, api/login, api/login/social,
//               api/logout, api/profile, api/account/check, api/email/resend, api/password/forgot,
//               api/key/register, api/key/unregister, api/store/token, api/store/collection;
//               GET profile/info/{deviceId}/{token}/{userId}/{session}. Request fields as Store/WebStoreServices.cs
//               sends them. Refusals: HTTP 200 with {status:"0", code, reason}: 1000 missing field, 1003 unknown
//               session, 1004 wrong password, 1005 no account, 1006 account exists, 1007 licence refused. Login -> {status:"1", statusCode:"ValidationSucceed",
//               userid, session}; account/check -> {status:"NotExist"|"ExistNotConfirmed"|"ExistConfirmedFacebook"|
//               "ExistConfirmedGoogle"}; key/register -> {status:"0", statusCode:"BadRequest"} (always refused);
//               key/unregister -> {status:"0", code:1007}; password/forgot refuses with no reason (the client reads a
//               reason as sent); profile purchases and store collection are always empty (unpaid).
//   Trial       POST/GET /v1/license      (Constants.BaseGDUrl) -> 403 {isSuccess:false, code:"InvalidKey"}
//   Store page  GET  /store               (Constants.StoreBaseUrl) plain page, nothing can be bought
//   Radio       (base Constants.RadioUrl, every call with ?client_id=Constants.RadioApiClientId, else 401;
//               paged calls take &page=N, 10 items a page) envelope {message:[], path:[], body:{type, page,
//               totalPages, totalResults, content:[...]}}
//               GET Pillow/radios/popular | showsonair | specialselection | spotlight   stations
//               GET Pillow/radios/country/{code}        stations of a two-letter country code
//               GET Pillow/radios/category/{permalink}  stations of a genre, mood or topic
//               GET Pillow/radios/tag?tag=x             stations with a tag ('/' and '.' match); 404 unknown tag
//               GET Pillow/radios/search?q=text         name search
//               GET Pillow/countries | genres | moods | topics   categories {type, permalink, name, childCount,
//                   productCount, logo} (countries also countryCode; permalink is the code in lower case)
//               GET Pillow/stations/{permalink}/streams -> body.content [{url, contentFormat, bitRate}]
//               A station: {type, permalink, name, baseline, description, logo, smallLogo, country, timezone,
//               language, web, techRating, monitoring:{status:"working"|"broken"}, tags:[{type, permalink, name,
//               tagType, searchName}]}; Monitoring.IsWorking is status == "working".
using VendorServer;

VendorServerApp.Build(args).Run();
