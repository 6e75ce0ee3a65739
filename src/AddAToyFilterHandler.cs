/*
 * The brand filter panel of the add-a-toy results screen: the home screen's brand filter.
 */
public class AddAToyFilterHandler : BrandFilterHandler
{
}
