/*
 * Holds a numeric status and a text description together.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

public class DvrResponse
{
    public int Status { get; set; }

    public string Description { get; set; }

}
