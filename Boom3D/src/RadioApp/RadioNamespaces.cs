// Namespaces that radio files import and take nothing from: Foundation.RadioApi (the Country, Local
// and Moods view models; the catalogue's client is Foundation.Core.Services.RadioService, its
// envelopes are in Boom3D.RadioApp) and Play.AppCommands (FavouriteRadiosDataAccess).
namespace Foundation.RadioApi
{
}

namespace Play.AppCommands
{
}
