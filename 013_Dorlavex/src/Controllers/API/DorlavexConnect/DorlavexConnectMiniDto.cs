/*
 * A bare ID and name pair that lists the records triggering another one.
 */
namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public struct DorlavexConnectMiniDto
  {
    public int ID { get; set; }
    public string Name { get; set; }
  }
}
