// The handlers import this namespace; none of the request or response types lives in it.
namespace RalroMex.Model
{
}
