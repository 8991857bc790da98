namespace AURA.Models
{
    /// <summary>
    /// A fitter who can be chosen as the current installer; the list is kept in Users/UsersInfo.
    /// </summary>
    public class InstallerProfile
    {
        public InstallerProfile()
        {
        }

        public InstallerProfile(string firstName, string lastName, string photo, bool canDeleteOrEdit)
        {
            InstallerFirstName = firstName;
            InstallerLastName = lastName;
            InstallerPhoto = photo;
            CanDeleteOrEdit = canDeleteOrEdit;
        }

        public string InstallerFirstName { get; set; }

        public string InstallerLastName { get; set; }

        public string InstallerPhoto { get; set; }

        public bool CanDeleteOrEdit { get; set; }
    }
}
