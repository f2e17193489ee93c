/// <summary>
/// Seven fixed positions, from Id at zero up to Lu at six.
/// </summary>
public enum MailTable
{
    Id = 0,
    De = 1,
    Destinataires = 2,
    Objet = 3,
    Contenu = 4,
    Date = 5,
    Lu = 6
};
