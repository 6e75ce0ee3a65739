using System;

using UnityEngine;

using UI;

public class AddAToyViewInfo : IViewInfo 
{
    private Type sourceScreen; //Store the source screen before going to the AddAToyScreen

    public AddAToyViewInfo(Type sourceScreen)
    {
        this.sourceScreen = sourceScreen;
    }


    public Type SourceScreen
    {
        get { return sourceScreen; }
    }
}
