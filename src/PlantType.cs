namespace BRIRIVO
{
    /// <summary>
    /// Represents a type of water plant. What this enumerator strictly 
    /// represents is the number of different types of plants that the user 
    /// can place in the tank.
    /// </summary>
    public enum PlantType
    {
        /// <summary>
        /// The values also count the plant kinds the player can place, so adding a member adds a
        /// new choice.
        /// </summary>
        reed,
        reed2,
        reed3,
        reed4
    } ;
}
