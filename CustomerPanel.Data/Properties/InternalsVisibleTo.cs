using System.Runtime.CompilerServices;

// The rule tests call the code that runs behind the licence check (AddInquiryFromCart) directly.
[assembly: InternalsVisibleTo("CustomerPanel.Tests")]
