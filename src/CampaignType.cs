/*
 * The kind of a promo campaign, as a display name and a machine name.
 */

public class CampaignType
{
    public string name;
    public string machine_name;
}
