/*
 * Twelve public floats form a three-by-four matrix; the test suite's Transform check uses its
 * fourth column as an offset.
 */
namespace A3DX
{
    public class A3DXMATRIX
    {
        public float _11; 
        public float _12; 
        public float _13; 
        public float _14; 
        public float _21; 
        public float _22; 
        public float _23; 
        public float _24; 
        public float _31; 
        public float _32; 
        public float _33; 
        public float _34; 
    };
}
