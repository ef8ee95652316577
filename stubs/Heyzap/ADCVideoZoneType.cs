// Stand-in for AdColony's ADCVideoZoneType (global namespace); only named as a type by ADCVideoZone.
public enum ADCVideoZoneType
{
}
